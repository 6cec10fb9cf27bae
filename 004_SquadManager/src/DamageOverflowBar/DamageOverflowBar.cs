/*
 * A grid control with up to five overflow boxes per row, filled from the first box, either by
 * clicking or through setOverflow. setBoxes sizes the whole control to fit the grid. Painting and
 * hit-testing both take their cell size from the current size. Only clicks raise OnOverflowChange.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DamageOverflowBar
{
    public delegate void OverflowChangedEventHandler(int overflow);

    /// <summary>
    /// The overflow boxes beyond the physical track (one per point of Body).
    /// Clicking a box sets the overflow up to it; clicking the last filled box removes it.
    /// </summary>
    public class DamageOverflowBarControl : UserControl
    {
        protected const int Columns = 5;
        protected const int BoxSize = 33;
        protected int m_boxes;
        protected int m_overflow;

        public event OverflowChangedEventHandler OnOverflowChange;

        public DamageOverflowBarControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            m_boxes = 15;
            m_overflow = 0;
        }

        public void setBoxes(int boxes)
        {
            // At least one box. Overflow is cut down to the box count only here, not in
            // setOverflow.
            m_boxes = Math.Max(1, boxes);
            if (m_overflow > m_boxes)
                m_overflow = m_boxes;
            // The width covers at most five columns: 3 boxes give 100 × 34, and 12 boxes give 166
            // × 100.
            Size = new Size(Math.Min(m_boxes, Columns) * BoxSize + 1, Rows * BoxSize + 1);
            Invalidate();
        }

        /// <summary>More overflow than boxes (death) fills all boxes, the value is kept.</summary>
        public void setOverflow(int overflow)
        {
            // There is no upper bound: getOverflow returns the full value, while OnPaint fills at
            // most m_boxes boxes.
            m_overflow = Math.Max(0, overflow);
            Invalidate();
        }

        public int getOverflow()
        {
            return m_overflow;
        }

        protected int Rows { get { return (m_boxes + Columns - 1) / Columns; } }

        /// <summary>
        /// The width is divided by the columns actually used, so a single row of three boxes still
        /// gets square cells spanning the width.
        /// </summary>
        protected int CellSize { get { return Math.Max(4, Math.Min((Width - 1) / Math.Min(m_boxes, Columns), (Height - 1) / Math.Max(1, Rows))); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int cell = CellSize;
            // Gray filler appears only when there is more than one row. A single row is exactly as
            // wide as its boxes.
            for (int i = m_boxes; i < Rows * Columns && m_boxes > Columns; i++)
                e.Graphics.FillRectangle(Brushes.DimGray, (i % Columns) * cell, (i / Columns) * cell, cell + 1, cell + 1);
            for (int i = 0; i < m_boxes; i++)
            {
                Rectangle r = new Rectangle((i % Columns) * cell, (i / Columns) * cell, cell, cell);
                if (i < m_overflow)
                {
                    e.Graphics.FillRectangle(Brushes.Maroon, r);
                    e.Graphics.DrawLine(Pens.Black, r.Left + 4, r.Top + 4, r.Right - 4, r.Bottom - 4);
                    e.Graphics.DrawLine(Pens.Black, r.Right - 4, r.Top + 4, r.Left + 4, r.Bottom - 4);
                }
                e.Graphics.DrawRectangle(Pens.Black, r);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int cell = CellSize;
            int col = e.X / cell;
            // The box number is computed before the checks. A click below the grid lands on a
            // number above m_boxes and is ignored.
            int box = (e.Y / cell) * Columns + col + 1;
            if (col >= Columns || box > m_boxes)
                return;
            // This is the same toggle as in the damage track. While the overflow exceeds the box
            // count, no box equals it, so any click lowers it to that box's number.
            m_overflow = (box == m_overflow) ? box - 1 : box;
            Invalidate();
            if (OnOverflowChange != null)
                OnOverflowChange(m_overflow);
        }
    }
}
