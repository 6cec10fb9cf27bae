/*
 * Popup control with two modes. In attribute mode it shows a natural row and an augmented row plus
 * OK/X. In single-value mode it shows one row from 0 to a maximum, and one click picks a value and
 * closes. Clicks update m_natural, m_augmented or m_value, and markSelection repaints the
 * highlighted buttons. OK, X, Escape, Return, clicking a single value and leaving the control all
 * go through close. close acts only once, writes to the attribute only when accepted, and raises
 * the event for the current mode. Layout is computed: addRow widens the control, so addOkCancel
 * must follow the rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Squad_Manager.Actors;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Squad_Manager.UI
{
    /// <summary>
    /// Popup on the character sheet to pick an attribute's natural and augmented value
    /// (or a single value such as edge, passes, magic) by clicking numbers.
    /// Escape or leaving the popup cancels.
    /// </summary>
    public class AttributePicker : UserControl
    {
        public delegate void AttributePickedHandler(AttributePicker sender, Attribute att);
        public delegate void SingleValuePickedHandler(AttributePicker sender, int value, object tag);

        /// <summary>The attribute when it was changed, null when cancelled.</summary>
        public event AttributePickedHandler OnClose;
        /// <summary>The picked value, -1 when cancelled.</summary>
        public event SingleValuePickedHandler OnCloseSingleValue;

        /// <summary>
        /// Side of each square number button, also used for row spacing and OK/X sizes.
        /// </summary>
        private const int ButtonSize = 24;
        private const int RowLabelWidth = 40;

        /// <summary>
        /// Null in single-value mode; close uses this to pick which event to raise.
        /// </summary>
        private Attribute m_attribute;
        private object m_tag;
        /// <summary>
        /// Makes close act once, so leaving the control after an OK click reports nothing more.
        /// </summary>
        private bool m_closed;
        private int m_natural;
        private int m_augmented;
        private int m_value;

        private Label labelTitle;
        private Button[] naturalButtons;
        private Button[] augmentedButtons;
        private Button[] valueButtons;
        private Button buttonOK;
        private Button buttonCancel;

        public AttributePicker(Attribute attribute)
        {
            m_attribute = attribute;
            m_natural = attribute.NaturalValue;
            m_augmented = attribute.Value;
            InitializeComponent(attribute.ToString());
            // Rows 0 and 1 start at 1, so no attribute value below 1 can be clicked.
            naturalButtons = addRow("nat.", 1, attribute.NaturalMax, 0, naturalClicked);
            augmentedButtons = addRow("mod.", 1, attribute.AugmentedMax, 1, augmentedClicked);
            // Called after the rows because it places OK/X against the final Width.
            addOkCancel(2);
            markSelection();
        }

        public AttributePicker(string title, int value, int maximum, object tag)
        {
            m_tag = tag;
            m_value = value;
            InitializeComponent(title);
            // Starts at 0 so that zero can be picked.
            valueButtons = addRow("", 0, maximum, 0, valueClicked);
            addOkCancel(1);
            markSelection();
        }

        public Attribute Attribute
        {
            get { return m_attribute; }
        }

        private void naturalClicked(object sender, EventArgs e)
        {
            // Keeps the augmentation bonus while the natural value moves. With natural 3 and
            // augmented 5 the bonus is 2; clicking 4 gives 6, held between 1 and AugmentedMax.
            int bonus = m_augmented - m_natural;
            m_natural = (int)((Button)sender).Tag;
            m_augmented = Math.Max(1, Math.Min(m_natural + bonus, m_attribute.AugmentedMax));
            markSelection();
        }

        private void augmentedClicked(object sender, EventArgs e)
        {
            m_augmented = (int)((Button)sender).Tag;
            markSelection();
        }

        private void valueClicked(object sender, EventArgs e)
        {
            m_value = (int)((Button)sender).Tag;
            // In single-value mode a click accepts at once.
            close(true);
        }

        private void close(bool accepted)
        {
            if (m_closed)
                return;
            m_closed = true;
            if (m_attribute != null)
            {
                if (accepted)
                {
                    m_attribute.setNaturalValue(m_natural);
                    m_attribute.setAugmentedValue(m_augmented);
                }
                if (OnClose != null)
                    OnClose(this, accepted ? m_attribute : null);
            }
            else if (OnCloseSingleValue != null)
            {
                // Cancelling reports -1 together with the caller's tag.
                OnCloseSingleValue(this, accepted ? m_value : -1, m_tag);
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                close(false);
                // Returning true marks the key as handled so the container does not process it.
                return true;
            }
            if (keyData == Keys.Return)
            {
                close(true);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            // Losing focus counts as cancel; after an earlier close the guard makes this a no-op.
            close(false);
        }

        private void markSelection()
        {
            mark(naturalButtons, m_natural);
            mark(augmentedButtons, m_augmented);
            mark(valueButtons, m_value);
        }

        private static void mark(Button[] buttons, int selected)
        {
            // The rows for the mode not in use are null and are skipped.
            if (buttons == null)
                return;
            foreach (Button b in buttons)
            {
                bool isSelected = ((int)b.Tag == selected);
                b.BackColor = isSelected ? Color.Lime : Color.Black;
                b.ForeColor = isSelected ? Color.Black : Color.Lime;
            }
        }

        private Button[] addRow(string text, int from, int to, int row, EventHandler click)
        {
            // Rows are stacked under the title at intervals of ButtonSize+2. With the title bottom
            // at 22, row 1 starts at 22+2+26 = 50.
            int top = labelTitle.Bottom + 2 + row * (ButtonSize + 2);
            if (text != "")
            {
                Label rowLabel = new Label();
                rowLabel.BackColor = Color.Transparent;
                rowLabel.Location = new Point(2, top + 5);
                rowLabel.Size = new Size(RowLabelWidth - 4, 16);
                rowLabel.Text = text;
                Controls.Add(rowLabel);
            }
            // Max with 0 gives an empty row when to is below from; from 1 to 6 gives six buttons.
            Button[] buttons = new Button[Math.Max(0, to - from + 1)];
            for (int i = 0; i < buttons.Length; i++)
            {
                Button b = new Button();
                b.FlatStyle = FlatStyle.Flat;
                b.FlatAppearance.BorderColor = Color.DarkGreen;
                b.Location = new Point(RowLabelWidth + i * (ButtonSize + 1), top);
                b.Size = new Size(ButtonSize, ButtonSize);
                b.Margin = Padding.Empty;
                b.Padding = Padding.Empty;
                b.Tag = from + i;
                b.Text = (from + i).ToString();
                b.Font = new Font(Font.FontFamily, 7f);
                b.Click += click;
                Controls.Add(b);
                buttons[i] = b;
            }
            // The control widens to the longest row: six buttons give 40+6·25+4 = 194.
            Width = Math.Max(Width, RowLabelWidth + buttons.Length * (ButtonSize + 1) + 4);
            return buttons;
        }

        private void addOkCancel(int row)
        {
            int top = labelTitle.Bottom + 2 + row * (ButtonSize + 2) + 2;
            // OK and X are placed at the right edge of the final width.
            buttonOK.Location = new Point(Width - 2 * (ButtonSize + 8) - 4, top);
            buttonCancel.Location = new Point(Width - (ButtonSize + 8) - 2, top);
            // The height ends just below the OK/X row.
            Height = top + ButtonSize + 4;
            labelTitle.Width = Width - 4;
        }

        /// <summary>
        /// Must run before any row because addRow reads labelTitle.Bottom. The starting width fits
        /// OK and X even if the rows are narrower.
        /// </summary>
        private void InitializeComponent(string title)
        {
            this.labelTitle = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.BackColor = Color.Transparent;
            this.labelTitle.Font = new Font("Arial Black", 9F);
            this.labelTitle.Location = new Point(2, 2);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(100, 20);
            this.labelTitle.Text = title;
            this.labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // buttonOK
            // 
            this.buttonOK.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonOK.FlatStyle = FlatStyle.Flat;
            this.buttonOK.ForeColor = Color.Black;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(ButtonSize + 8, ButtonSize);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += delegate { close(true); };
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = Color.FromArgb(255, 192, 192);
            this.buttonCancel.FlatStyle = FlatStyle.Flat;
            this.buttonCancel.ForeColor = Color.Black;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(ButtonSize + 8, ButtonSize);
            this.buttonCancel.Text = "X";
            this.buttonCancel.Click += delegate { close(false); };
            // 
            // AttributePicker
            // 
            this.BackColor = Color.Black;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelTitle);
            this.ForeColor = Color.Lime;
            this.Name = "AttributePicker";
            this.Size = new Size(2 * (ButtonSize + 8) + 10, 60);
            this.ResumeLayout(false);
        }
    }
}
