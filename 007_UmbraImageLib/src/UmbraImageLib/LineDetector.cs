/*
 * Turns the foreground runs of an RLEBitmap into straight line segments and draws them.
 * detectLines takes each remaining run in list order, removes it and starts a horizontal segment
 * from it. A run shorter than three cells may first take its endpoints from a wider run on an
 * adjacent row. extendLine then grows each end by repeatedly absorbing a nearby run that continues
 * the segment's direction. Absorbed runs leave the list, so no run feeds two lines; toBitmap
 * paints the collected lines in cycling colours, using Point, Vector and Line for the pixel
 * geometry.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

namespace UmbraImageLib
{
    public partial class LineDetector
    {
        private enum extensionDirection { P1 = 0, P2 = 1};

        /// <summary>
        /// Largest distance in pixels that a run may lie off the line or ahead of the expected
        /// point, and the limit on bending in extendLine.
        /// </summary>
        const double maxRange = 3;
        const double scalingFactor = 4;
        private int _width;
        private int _height;
        private ArrayList _runs;
        private ArrayList _lines;
        /// <summary>
        /// 37 colours cycled by nextColor; _nextCol is static, so the position is shared by every
        /// instance.
        /// </summary>
        private static Color[] allColors = new Color[] { Color.Red, Color.Blue, Color.Green, Color.Yellow, Color.Violet, Color.Teal, Color.SteelBlue, Color.Sienna, Color.Purple, Color.Pink, Color.PaleTurquoise, Color.PaleGreen, Color.PaleVioletRed, Color.OrangeRed, Color.Olive, Color.Navy, Color.MistyRose, Color.MidnightBlue, Color.MediumSeaGreen, Color.Maroon, Color.Magenta, Color.LimeGreen, Color.Lavender, Color.Indigo, Color.IndianRed, Color.HotPink, Color.Gold, Color.ForestGreen, Color.Firebrick, Color.DodgerBlue, Color.Cyan, Color.Chartreuse, Color.CornflowerBlue, Color.Coral, Color.CadetBlue, Color.Aquamarine, Color.Beige };
        private static int _nextCol = 0;


        /// <summary>
        /// detectLines removes entries only from this copied list, not from the bitmap's own array.
        /// </summary>
        public LineDetector(RLEBitmap map)
        {
            _runs = new ArrayList(map._runs.Length);
            foreach (RLERun r in map._runs)
                _runs.Add(r);
            _lines = new ArrayList();
            _width = map.Width;
            _height = map.Height;
        }

        public void detectLines()
        {
            // this must be const
            double confidence = maxRange * scalingFactor / Math.Sqrt(_width * _width + _height * _height);
            for (int i = 0; i < _runs.Count; i++)
            {
                RLERun currentRun = (RLERun)_runs[i];
                // The run leaves the list before use; i-- makes the loop's i++ return to this
                // index, which now holds the next run.
                _runs.RemoveAt(i--);
                Line l = new Line(new Point(currentRun.startingCell, currentRun.row), new Point(currentRun.endingCell, currentRun.row));
                // A short run gives no usable direction, so a run on an adjacent row that reaches
                // at least one cell past both of its ends may supply new endpoints.
                if (currentRun.Length < 3)
                {
                    //cleanUp algorithm can reduce runs below the minimum length to 1
                    for (int k = i - 1; k >= 0; k--)
                    {
                        RLERun top = (RLERun)_runs[k];
                        if (top.row < currentRun.row - 1)
                            break;
                        if (top.startingCell <= currentRun.startingCell - 1 && top.endingCell >= currentRun.endingCell + 1)
                        {
                            //wrapping around
                            //check if line greater
                            bool changed = false;
                            // Tries the wrapping run's start as P1, then its end as P2, keeping
                            // each swap only if the segment grows. For a single cell (5,10) under
                            // run 3..8 on row 9: (3,9)-(5,10) has length 2.24, then (3,9)-(8,9)
                            // has length 5, so both are kept.
                            Line l2 = new Line(new Point(top.startingCell, top.row), l.p2);
                            if (l2.Length > l.Length)
                            {
                                l = l2;
                                changed = true;
                            }
                            l2 = new Line(l.p1, new Point(top.endingCell, top.row));
                            if (l2.Length > l.Length)
                            {
                                l = l2;
                                changed = true;
                            }
                            if (changed)
                            {
                                // The absorbed run stood before the current index, so i drops by
                                // one to stay just before the next unprocessed run.
                                _runs.RemoveAt(k);
                                i--;
                            }
                        }
                    }
                    for (int j = i + 1; j < _runs.Count; j++)
                    {
                        RLERun bottom = (RLERun)_runs[j];
                        if (bottom.row > currentRun.row + 1)
                            break;
                        if (bottom.startingCell <= currentRun.startingCell - 1 && bottom.endingCell >= currentRun.endingCell + 1)
                        {
                            //wrapping around
                            //check if line greater
                            bool changed = false;
                            Line l2 = new Line(new Point(bottom.startingCell, bottom.row), l.p2);
                            if (l2.Length > l.Length)
                            {
                                l = l2;
                                changed = true;
                            }
                            l2 = new Line(l.p1, new Point(bottom.endingCell, bottom.row));
                            if (l2.Length > l.Length)
                            {
                                l = l2;
                                changed = true;
                            }
                            if (changed)
                                _runs.RemoveAt(j);
                        }
                    }
                }
                //line has a minimum length of 3 by now
                //horicontal line; extend to left - keep direction
                i = Math.Max(i - extendLine(ref l, extensionDirection.P1, confidence), -1);
                extendLine(ref l, extensionDirection.P2, confidence);
                //reinsert
                _lines.Add(l);
            }
        }


        /// <summary>
        /// Tolerance is 3 minus length*factor, at least 1, rounded up; with factor 0.024 a 50-pixel
        /// line gets ceil(1.8) = 2, and lines of 84 pixels or more get 1.
        /// </summary>
        private double getRange(double length, double factor)
        {
            return Math.Ceiling(Math.Max(maxRange - length * factor, 1));
        }

        /// <summary>
        /// extends the line past the chosen end along its direction over the runs within range; the runs used are taken out of the list
        /// </summary>
        /// <returns>the number of removed runs that stood before the line's run in the list</returns>
        private int extendLine(ref Line l, extensionDirection direction, double factor)
        {
            // start is the chosen end as it was on entry; the bend test and the removedBefore
            // count are measured against it while the end moves.
            Point start = direction == extensionDirection.P1 ? l.p1 : l.p2;
            int removedBefore = 0;
            bool extended = true;
            // Each pass accepts at most one run, then rescans the whole list because the new end
            // changes direction and range.
            while (extended)
            {
                extended = false;
                Point end = direction == extensionDirection.P1 ? l.p1 : l.p2;
                //a single point extends upwards from P1 and downwards from P2
                Vector dir = l.Length == 0 ? new Vector(0, direction == extensionDirection.P1 ? -1 : 1) : l.Direction;
                if (l.Length > 0 && direction == extensionDirection.P1)
                    dir = -dir;
                Point expected = end + dir;
                double range = getRange(l.Length, factor);
                for (int k = 0; k < _runs.Count; k++)
                {
                    RLERun r = (RLERun)_runs[k];
                    if (Math.Abs(r.row - end.Y) > 1)
                        continue;
                    Point near = new Point(r.startingCell, r.row), far = new Point(r.endingCell, r.row);
                    //far is the end further along the line (of two level ends, the one further from the expected point)
                    double along = dot(far - end, dir) - dot(near - end, dir);
                    // When both ends project equally, as on one row with a vertical dir, the end
                    // nearer to expected becomes near.
                    if (along < 0 || (along == 0 && (near - expected).Length > (far - expected).Length))
                    {
                        Point t = near; near = far; far = t;
                    }
                    // n is dir turned 90 degrees and still unit length, so a dot product with it
                    // gives the distance across the line; far may lie up to range off the line,
                    // near up to maxRange.
                    Vector toNear = near - end, toFar = far - end, n = dir.normal();
                    //the run may start behind the end (the runs of a sloped line overlap), but it must lead on with both ends close to the line
                    if (dot(near - expected, dir) > range || (dot(toNear, dir) <= 0 && dot(toFar, dir) <= 0)
                        || Math.Abs(dot(toFar, n)) > range || Math.Abs(dot(toNear, n)) > maxRange)
                        continue;
                    //and the line must not bend away from the point where this extension started
                    Point fixedEnd = direction == extensionDirection.P1 ? l.p2 : l.p1;
                    Vector chord = far - fixedEnd, fromFixed = start - fixedEnd;
                    // The cross product over the chord length is the distance of start from the
                    // line fixedEnd to far; beyond maxRange the new end would bend the line.
                    if (chord.Length > 0 && Math.Abs(fromFixed.X * chord.Y - fromFixed.Y * chord.X) / chord.Length > maxRange)
                        continue;
                    if (direction == extensionDirection.P1)
                        l = new Line(far, l.p2);
                    else
                        l = new Line(l.p1, far);
                    // Counts runs lying before start in row-then-column order; this matches list
                    // positions only while the list stays in that order.
                    if (r.row < start.Y || (r.row == start.Y && r.endingCell < start.X))
                        removedBefore++;
                    _runs.RemoveAt(k);
                    extended = true;
                    // Leaving the for loop restarts the search from the updated end.
                    break;
                }
            }
            return removedBefore;
        }

        /// <summary>
        /// With a unit vector as one argument, this gives the projection length along it.
        /// </summary>
        private static double dot(Vector a, Vector b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public Bitmap toBitmap()
        {
            //black back, white lines
            Bitmap result = new Bitmap(_width, _height, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(result);
            g.Clear(Color.Black);
            // Resetting the palette index makes each call assign colours in the same order.
            _nextCol = 0;
            foreach (Line l in _lines)
            {
                g.DrawLine(new Pen(nextColor(), 1), l.p1.X, l.p1.Y, l.p2.X, l.p2.Y);
            }
            return result;
        }

        private static Color nextColor()
        {
            Color c = allColors[_nextCol++];
            // Wraps back to the first colour after the 37th.
            _nextCol %= allColors.Length;
            return c;
        }
    }

    class Line
    {
        public Point p1;
        public Point p2;
        public Line(Point a, Point b)
        {
            p1 = a; p2 = b;
        }

        public double Length { get { return (p2 - p1).Length; } }
        /// <summary>
        /// For p1 equal to p2 the components become NaN, since normalize divides by a zero length.
        /// </summary>
        public Vector Direction { get { return (p2 - p1).normalize(); } }
       }

    class Point
    {
        public int X; public int Y;
        public Point(int _x, int _y)
        {
            X = _x; Y = _y;
        }


        public static Vector operator -(Point A, Point B)
        {
            return new Vector(A.X - B.X, A.Y - B.Y);
        }

        public static Point operator +(Point P, Vector diff)
        {
            // Rounds each coordinate by adding 0.5 and truncating toward zero: (5,5)+(-0.6,0.8)
            // gives (4,6).
            return new Point((int)(P.X + diff.X + 0.5), (int)(P.Y + diff.Y + 0.5));
        }
    }

    class Vector
    {
        public double X;
        public double Y;

        public Vector(double _x, double _y)
        {
            X = _x;
            Y = _y;
        }

        public Vector(int _x, int _y)
        {
            X = _x;
            Y = _y;
        }

        /// <summary>
        /// reduces this vector to the magnitude 1 but it still points in the same direction
        /// </summary>
        public Vector normalize()
        {
            // Changes this vector in place and returns the same object.
            double length = this.Length;
            X /= length;
            Y /= length;
            return this;
        }

        public Vector normal()
        {
            // Rotates by 90 degrees, so (1,0) becomes (0,-1); the length is unchanged.
            return new Vector(Y, -X);
        }

        public double Length
        { get { return Math.Sqrt(X * X + Y * Y); } }

        public static Vector operator -(Vector v)
        {
            return new Vector(-v.X, -v.Y);
        }

        public static Vector operator +(Vector v1, Vector v2)
        {
            return new Vector(v1.X + v2.X, v1.Y + v2.Y);
        }

        public static Vector operator *(Vector v, double factor)
        {
            return new Vector(v.X * factor, v.Y * factor);
        }
    }
}
