/*
 * A grid control that paints a damage track of m_boxes boxes in rows of three and lets the user
 * set the damage by clicking. setBoxes sets only the height, at 33 pixels per row, and leaves the
 * width to the layout. Painting and hit-testing both take their cell size from the current width
 * and height, so they agree at any size. setDamage changes the value without an event, while a
 * click also raises OnDamageChange.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DamageBar
{
    public delegate void DamageChangedEventHandler(int damage);

    /// <summary>
    /// A condition monitor track: rows of three boxes (one wound modifier per row),
    /// as many boxes as the monitor has. Clicking a box sets the damage up to it;
    /// clicking the last filled box removes it.
    /// </summary>
    public class DamageBarControl : UserControl
    {
        protected const int Columns = 3;
        protected const int BoxSize = 33;
        protected int m_boxes;
        protected int m_damage;

        public event DamageChangedEventHandler OnDamageChange;

        public DamageBarControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            m_boxes = 30;
            m_damage = 0;
        }

        /// <param name="boxes">number of boxes of the monitor</param>
        /// <param name="keepDamage">false: the damage is cleared</param>
        public void setBoxes(int boxes, bool keepDamage)
        {
            // At least one box, so Rows is never zero. Damage that is kept is cut down to the new
            // count: 8 damage with setBoxes(6, true) leaves 6.
            m_boxes = Math.Max(1, boxes);
            if (!keepDamage || m_damage > m_boxes)
                m_damage = keepDamage ? m_boxes : 0;
            // For example, 10 boxes give 4 rows and a height of 133.
            Height = Rows * BoxSize + 1;
            Invalidate();
        }

        public void setDamage(int damage)
        {
            // Clamped to 0..m_boxes, and OnDamageChange is not raised.
            m_damage = Math.Max(0, Math.Min(damage, m_boxes));
            Invalidate();
        }

        public int getDamage()
        {
            return m_damage;
        }

        /// <summary>
        /// Rounded-up division: 10 boxes give 4 rows, and the last row holds one box.
        /// </summary>
        protected int Rows { get { return (m_boxes + Columns - 1) / Columns; } }

        /// <summary>
        /// This is the largest square that fits both the three columns and all rows, with a minimum
        /// of 4 pixels. The extra pixel leaves room for the right and bottom border lines. A width
        /// of 100 and a height of 133 with 4 rows give 33.
        /// </summary>
        protected int CellSize { get { return Math.Max(4, Math.Min((Width - 1) / Columns, (Height - 1) / Math.Max(1, Rows))); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int cell = CellSize;
            // cells of the last row without a box
            for (int i = m_boxes; i < Rows * Columns; i++)
                g.FillRectangle(Brushes.DimGray, (i % Columns) * cell, (i / Columns) * cell, cell + 1, cell + 1);
            // The label font scales with the cell, with a minimum of 6 points.
            using (Font f = new Font(Font.FontFamily, Math.Max(6f, cell / 3f)))
            {
                for (int i = 0; i < m_boxes; i++)
                {
                    Rectangle r = new Rectangle((i % Columns) * cell, (i / Columns) * cell, cell, cell);
                    // The first m_damage boxes are filled dark red, with a white cross inset by 4
                    // pixels.
                    if (i < m_damage)
                    {
                        g.FillRectangle(Brushes.DarkRed, r);
                        g.DrawLine(Pens.White, r.Left + 4, r.Top + 4, r.Right - 4, r.Bottom - 4);
                        g.DrawLine(Pens.White, r.Right - 4, r.Top + 4, r.Left + 4, r.Bottom - 4);
                    }
                    g.DrawRectangle(Pens.Black, r);
                    // Only a row's third box carries the label, so a partly filled last row gets
                    // none. Box index 5 shows -(6)/3 = -2, in white once that box is damaged.
                    if (i % Columns == Columns - 1)
                    {
                        // wound modifier of this row
                        TextRenderer.DrawText(g, (-(i + 1) / Columns).ToString(), f, r, i < m_damage ? Color.White : Color.Gray,
                            TextFormatFlags.Right | TextFormatFlags.Bottom);
                    }
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int cell = CellSize;
            // Pixels map to cells: with 33-pixel cells, a click at (70, 40) is column 2, row 1,
            // which is box 6.
            int col = e.X / cell;
            int row = e.Y / cell;
            // Clicks to the right of the three columns are ignored.
            if (col >= Columns)
                return;
            int box = row * Columns + col + 1;
            // Gray filler cells and the space below the grid map to box numbers above m_boxes and
            // are ignored.
            if (box > m_boxes)
                return;
            // Toggle: clicking the last damaged box removes it (5 becomes 4). Any other box sets
            // the damage to its number, whether higher or lower.
            m_damage = (box == m_damage) ? box - 1 : box;
            Invalidate();
            if (OnDamageChange != null)
                OnDamageChange(m_damage);
        }
    }
}
