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
            int num2 = x - ((int) (this.Coord.X * scaling));
            int num3 = y - ((int) (this.Coord.Y * scaling));
            Point pt = new Point((int) ((this._a.X * scaling) + num2), (int) ((this._a.Y * scaling) + num3));
            Point point2 = new Point((int) ((this._b.X * scaling) + num2), (int) ((this._b.Y * scaling) + num3));
            g.DrawLine(pen, pt, point2);
            double num4 = point2.X - pt.X;
            double num5 = point2.Y - pt.Y;
            double num6 = Math.Sqrt((num4 * num4) + (num5 * num5));
            if (num6 == 0.0)
            {
                return;
            }
            num4 /= num6;
            num5 /= num6;
            Point point3 = new Point((int) ((((num5 * 2.0) * width) * scaling) + 0.5), (int) ((((-num4 * 2.0) * width) * scaling) + 0.5));
            g.DrawLine(pen, pt.X + point3.X, pt.Y + point3.Y, pt.X - point3.X, pt.Y - point3.Y);
            g.DrawLine(pen, point2.X + point3.X, point2.Y + point3.Y, point2.X - point3.X, point2.Y - point3.Y);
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
            set
            {
            }
        }
    }
}
