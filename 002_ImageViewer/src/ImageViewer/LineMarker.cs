/*
 * A Marker for a line segment: Coord follows the midpoint and Size the rounded length from A to B,
 * and Draw places both ends relative to the screen point given for Coord, with a perpendicular bar
 * at each end. The public Coord, Pic and Name setters discard their values, so only A and B move
 * it.
 */
namespace ImageViewer
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public class LineMarker : Marker
    {
        private Point _b;
        private Point _a;

        public LineMarker(Point A, Point B) : base(Marker.Style.Line)
        {
            this._a = A;
            this._b = B;
            this.updateCoords();
        }

        public LineMarker(Point A, Point B, Color col) : base(Marker.Style.Line, col, 10)
        {
            this._a = A;
            this._b = B;
            this.updateCoords();
        }

        public override void Draw(Graphics g, int x, int y, float scaling)
        {
            float width = 2f;
            if (base.Selected)
            {
                width = 4f;
            }
            Pen pen = new Pen(base.Col, width);
            // (x, y) is where Coord lands on screen; e.g. scaling 2, Coord (1,2) and x = y = 100
            // give offsets 98 and 96.
            int offsetX = x - ((int) (this.Coord.X * scaling));
            int offsetY = y - ((int) (this.Coord.Y * scaling));
            Point start = new Point((int) ((this._a.X * scaling) + offsetX), (int) ((this._a.Y * scaling) + offsetY));
            Point end = new Point((int) ((this._b.X * scaling) + offsetX), (int) ((this._b.Y * scaling) + offsetY));
            g.DrawLine(pen, start, end);
            double dx = end.X - start.X;
            double dy = end.Y - start.Y;
            double length = Math.Sqrt((dx * dx) + (dy * dy));
            // A zero-length segment has no direction, so the end bars are skipped instead of
            // dividing by zero.
            if (length == 0.0)
            {
                return;
            }
            dx /= length;
            dy /= length;
            // (dy, -dx) is perpendicular to the line; each bar reaches 2 * width * scaling pixels
            // to either side, truncated after adding 0.5.
            Point bar = new Point((int) ((((dy * 2.0) * width) * scaling) + 0.5), (int) ((((-dx * 2.0) * width) * scaling) + 0.5));
            g.DrawLine(pen, start.X + bar.X, start.Y + bar.Y, start.X - bar.X, start.Y - bar.Y);
            g.DrawLine(pen, end.X + bar.X, end.Y + bar.Y, end.X - bar.X, end.Y - bar.Y);
        }

        public Point A
        {
            get
            {
                return this._a;
            }
            set
            {
                this._a = value;
                this.updateCoords();
            }
        }

        public Point B
        {
            get
            {
                return this._b;
            }
            set
            {
                this._b = value;
                this.updateCoords();
            }
        }

        private void updateCoords()
        {
            // This calls the base setter directly because this class's Coord setter ignores
            // values; e.g. A (0,0) and B (3,4) give Coord (1,2) by integer division and Size 5.
            base.Coord = new Point((this._a.X + this._b.X) / 2, (this._a.Y + this._b.Y) / 2);
            base.Size = (int) (Math.Sqrt(((double) (((this._a.X - this._b.X) * (this._a.X - this._b.X)) + ((this._a.Y - this._b.Y) * (this._a.Y - this._b.Y))))) + 0.5);
        }

        public override bool Movable
        {
            get
            {
                return false;
            }
            protected set
            {
            }
        }

        public override Image Pic
        {
            set
            {
            }
        }

        public override string Name
        {
            set
            {
            }
        }

        public override Point Coord
        {
            // Only the setter is overridden, so reading Coord still returns the base value.
            set
            {
            }
        }
    }
}
