/*
 * Describes position markers in image coordinates and draws each style at a screen point.
 * MarkerData lets a bound object react to selection and supply a context menu. New markers take
 * colours from one shared eight-colour cycle: getAutoColor advances it and resetColorScheme
 * rewinds it. Draw switches the Graphics to antialiasing for its own shapes and then restores the
 * previous smoothing mode.
 */
namespace ImageViewer
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// Data bound to a marker (a character, a door...): told when its marker gets selected, brings its own context menu.
    /// </summary>
    public interface MarkerData
    {
        void Selected(bool selected);
        ContextMenuStrip ContextMenu();
    }

    /// <summary>
    /// A position marker on the blueprint, in image coordinates.
    /// </summary>
    public class Marker
    {
        public enum Style
        {
            /// <summary>
            /// Order matters: SelectMarker maps combo index i to (Style)(i + 1), so its eight names
            /// line up with Circle through Triangle, and None is not offered.
            /// </summary>
            None, Circle, Bracket, BracketReversed, CrossHairs, CrossHairsTarget, Diamond, Square, Triangle, Line, Image
        }

        private static readonly Color[] colorScheme = { Color.Red, Color.Blue, Color.LimeGreen, Color.Orange, Color.Magenta, Color.Cyan, Color.Yellow, Color.SaddleBrown };
        /// <summary>
        /// One counter for all markers and dialogs; each getAutoColor call consumes one colour.
        /// </summary>
        private static int nextColor = 0;

        /// <summary>
        /// Takes the next colour of the cycle and a size of 10 pixels.
        /// </summary>
        public Marker(Style s) : this(s, getAutoColor(), 10)
        {
        }

        public Marker(Style s, Color col, int size)
        {
            MarkerStyle = s;
            Col = col;
            Size = size;
            Movable = true;
        }

        public Style MarkerStyle { get; set; }
        public virtual Point Coord { get; set; }
        public Color Col { get; set; }
        public int Size { get; set; }
        public virtual string Name { get; set; }
        public virtual Image Pic { get; set; }
        public MarkerData Data { get; set; }
        public bool Selected { get; set; }
        /// <summary>
        /// Starts true. The protected setter lets subclasses fix a marker in place, and MouseDown
        /// only starts dragging when this is true.
        /// </summary>
        public virtual bool Movable { get; protected set; }

        /// <summary>next color of the marker color scheme</summary>
        public static Color getAutoColor()
        {
            // The counter is taken modulo the array length, so the ninth call returns red again (8
            // % 8 = 0).
            return colorScheme[nextColor++ % colorScheme.Length];
        }

        public static void resetColorScheme()
        {
            nextColor = 0;
        }

        /// <summary>
        /// Draws the marker centered at x, y (screen coordinates), its size multiplied by scaling.
        /// </summary>
        public virtual void Draw(Graphics g, int x, int y, float scaling)
        {
            // At least 3 pixels. Example: Size 10 at scale 2.5 gives s = 25, h = 12, q = 6.
            int s = Math.Max(3, (int)Math.Round(Size * scaling));
            int h = s / 2, q = Math.Max(1, s / 4);
            Rectangle r = new Rectangle(x - h, y - h, s, s);
            SmoothingMode old = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            if (Pic != null)
            {
                // The picture is clipped to the circle inside r. Save and Restore undo the clip
                // before the outline is drawn.
                GraphicsState st = g.Save();
                using (GraphicsPath clip = new GraphicsPath())
                {
                    clip.AddEllipse(r);
                    g.SetClip(clip, CombineMode.Intersect);
                    g.DrawImage(Pic, r);
                }
                g.Restore(st);
            }
            // Selected markers are outlined with a 4 px pen, others with 2 px.
            using (Pen pen = new Pen(Col, Selected ? 4f : 2f))
            {
                switch (MarkerStyle)
                {
                    case Style.None:
                        // None draws a filled dot of radius q instead of an outline.
                        using (Brush b = new SolidBrush(Col))
                            g.FillEllipse(b, x - q, y - q, 2 * q, 2 * q);
                        break;
                    case Style.Circle:
                        g.DrawEllipse(pen, r);
                        break;
                    case Style.Bracket:
                        // Two sides, each bent q pixels inward at both ends; BracketReversed bends
                        // them outward instead.
                        g.DrawLines(pen, new Point[] { new Point(x - h + q, y - h), new Point(x - h, y - h), new Point(x - h, y + h), new Point(x - h + q, y + h) });
                        g.DrawLines(pen, new Point[] { new Point(x + h - q, y - h), new Point(x + h, y - h), new Point(x + h, y + h), new Point(x + h - q, y + h) });
                        break;
                    case Style.BracketReversed:
                        g.DrawLines(pen, new Point[] { new Point(x - h, y - h), new Point(x - h + q, y - h), new Point(x - h + q, y + h), new Point(x - h, y + h) });
                        g.DrawLines(pen, new Point[] { new Point(x + h, y - h), new Point(x + h - q, y - h), new Point(x + h - q, y + h), new Point(x + h, y + h) });
                        break;
                    case Style.CrossHairs:
                        g.DrawLine(pen, x - h, y - h, x + h, y + h);
                        g.DrawLine(pen, x - h, y + h, x + h, y - h);
                        break;
                    case Style.CrossHairsTarget:
                        g.DrawEllipse(pen, x - h + q, y - h + q, s - 2 * q, s - 2 * q);
                        g.DrawLine(pen, x - h, y, x + h, y);
                        g.DrawLine(pen, x, y - h, x, y + h);
                        break;
                    case Style.Diamond:
                        g.DrawPolygon(pen, new Point[] { new Point(x, y - h), new Point(x + h, y), new Point(x, y + h), new Point(x - h, y) });
                        break;
                    case Style.Square:
                    // Image markers get a square frame around their picture.
                    case Style.Image:
                        g.DrawRectangle(pen, r);
                        break;
                    case Style.Triangle:
                        g.DrawPolygon(pen, new Point[] { new Point(x, y - h), new Point(x + h, y + h), new Point(x - h, y + h) });
                        break;
                    case Style.Line:
                        g.DrawLine(pen, x - h, y, x + h, y);
                        break;
                }
            }
            // Restores the caller's smoothing mode, which was changed for the shapes above.
            g.SmoothingMode = old;
        }
    }
}
