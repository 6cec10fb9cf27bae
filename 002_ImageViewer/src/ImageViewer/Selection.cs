namespace ImageViewer
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The fog of war of one blueprint: which parts of the image are revealed to the players.
    /// Starts all hidden. Every change is announced by an event (the network server forwards them).
    /// </summary>
    public class Selection
    {
        public event SelectionChanged OnSelectionRectAdded;
        public event SelectionChanged OnSelectionRectRemoved;
        public event SelectionChanged OnSelectionEllAdded;
        public event SelectionChanged OnSelectionEllRemoved;
        public event SelectionPolyChanged OnSelectionPolyAdded;
        public event SelectionPolyChanged OnSelectionPolyRemoved;

        private static readonly Color fogColor = Color.FromArgb(255, 16, 16, 24);
        private readonly object m_lock = new object();
        /// <summary>white = revealed, black = hidden</summary>
        private readonly Bitmap m_mask;
        /// <summary>the same as overlay: opaque where hidden, transparent where revealed</summary>
        private readonly Bitmap m_overlay;

        public Selection(int width, int height)
        {
            m_mask = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format24bppRgb);
            m_overlay = new Bitmap(m_mask.Width, m_mask.Height, PixelFormat.Format32bppArgb);
            change(true, (g, b) => g.FillRectangle(b, 0, 0, m_mask.Width, m_mask.Height));
        }

        /// <summary>lock this while reading <see cref="MaskMarker"/></summary>
        public object getMaskLocker()
        {
            return m_lock;
        }

        /// <summary>mask of the revealed area (white) on the hidden area (black), as large as the image</summary>
        public Bitmap MaskMarker
        {
            get { return m_mask; }
        }

        public void addRect(Rectangle r) { change(false, (g, b) => g.FillRectangle(b, r)); raise(OnSelectionRectAdded, r); }
        public void subRect(Rectangle r) { change(true, (g, b) => g.FillRectangle(b, r)); raise(OnSelectionRectRemoved, r); }
        public void addEllipse(Rectangle r) { change(false, (g, b) => g.FillEllipse(b, r)); raise(OnSelectionEllAdded, r); }
        public void subEllipse(Rectangle r) { change(true, (g, b) => g.FillEllipse(b, r)); raise(OnSelectionEllRemoved, r); }

        public void addPolygon(Point[] poly)
        {
            if (poly == null || poly.Length < 3) return;
            change(false, (g, b) => g.FillPolygon(b, poly));
            if (OnSelectionPolyAdded != null) OnSelectionPolyAdded(poly);
        }

        public void subPolygon(Point[] poly)
        {
            if (poly == null || poly.Length < 3) return;
            change(true, (g, b) => g.FillPolygon(b, poly));
            if (OnSelectionPolyRemoved != null) OnSelectionPolyRemoved(poly);
        }

        /// <summary>takes over a whole mask (white = revealed), e.g. received over the network; raises no event</summary>
        public void setMask(Bitmap mask)
        {
            lock (m_lock)
            {
                Rectangle all = new Rectangle(0, 0, m_mask.Width, m_mask.Height);
                using (Graphics g = Graphics.FromImage(m_mask))
                {
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.DrawImage(mask, all);
                }
                int[] px = new int[all.Width * all.Height];
                BitmapData data = m_mask.LockBits(all, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(data.Scan0, px, 0, px.Length);
                m_mask.UnlockBits(data);
                for (int i = 0; i < px.Length; i++)
                    px[i] = ((px[i] >> 16) & 0xFF) > 127 ? 0 : fogColor.ToArgb();
                data = m_overlay.LockBits(all, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(px, 0, data.Scan0, px.Length);
                m_overlay.UnlockBits(data);
            }
        }

        /// <summary>whether the image point is revealed</summary>
        public bool isVisible(Point p)
        {
            lock (m_lock)
            {
                if (p.X < 0 || p.Y < 0 || p.X >= m_mask.Width || p.Y >= m_mask.Height) return false;
                return m_mask.GetPixel(p.X, p.Y).R > 127;
            }
        }

        /// <summary>draws the hidden parts of the image part src into dest, opaque or half transparent</summary>
        internal void draw(Graphics g, RectangleF dest, RectangleF src, bool opaque)
        {
            lock (m_lock)
            {
                if (opaque)
                {
                    g.DrawImage(m_overlay, dest, src, GraphicsUnit.Pixel);
                    return;
                }
                using (ImageAttributes ia = new ImageAttributes())
                {
                    ia.SetColorMatrix(new ColorMatrix { Matrix33 = 0.5f });
                    // Rectangle form: libgdiplus misplaces the PointF[] form (src spanning the image in one direction only, any transform)
                    Rectangle d = Rectangle.Round(dest);
                    float sx = src.Width / dest.Width, sy = src.Height / dest.Height;
                    g.DrawImage(m_overlay, d, src.X + (d.X - dest.X) * sx, src.Y + (d.Y - dest.Y) * sy, d.Width * sx, d.Height * sy, GraphicsUnit.Pixel, ia);
                }
            }
        }

        private void change(bool hide, Action<Graphics, Brush> paint)
        {
            lock (m_lock)
            {
                using (Graphics g = Graphics.FromImage(m_mask))
                using (Brush b = new SolidBrush(hide ? Color.Black : Color.White))
                    paint(g, b);
                using (Graphics g = Graphics.FromImage(m_overlay))
                using (Brush b = new SolidBrush(hide ? fogColor : Color.Transparent))
                {
                    g.CompositingMode = CompositingMode.SourceCopy;
                    paint(g, b);
                }
            }
        }

        private static void raise(SelectionChanged handler, Rectangle r)
        {
            if (handler != null) handler(r);
        }
    }
}
