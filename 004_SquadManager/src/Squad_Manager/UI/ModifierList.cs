/*
 * Shows a fixed list of situational dice pool modifiers as check boxes, plus a free value from -30
 * to +30, and keeps their running sum on screen. getTotalModifiers adds the free value to every
 * checked entry. The ItemCheck handler corrects that sum by the pending change, because the list
 * updates its checked items only after the event. The constructor fills the list and records in
 * the static IsInvalid whether building failed, reporting the error in a message box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Squad_Manager.UI
{
    /// <summary>
    /// The usual situational dice pool modifiers to tick off; their sum goes into the dice test.
    /// </summary>
    public class ModifierList : Form
    {
        private IContainer components;
        private CheckedListBox listModifiers;
        private Label labelOther;
        private NumericUpDown numOther;
        private Label labelTotal;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>True if the last list could not be built; it must not be shown then.</summary>
        public static bool IsInvalid { get; private set; }

        public class Modifier
        {
            public string Name;
            public int Value;
            public Modifier(string name, int value) { Name = name; Value = value; }
            /// <summary>
            /// The format +0;-0;0 gives an explicit sign: 2 shows as +2, -3 as -3 and 0 as 0.
            /// </summary>
            public override string ToString() { return String.Format("{0:+0;-0;0}  {1}", Value, Name); }
        }

        /// <summary>
        /// Shared by every instance; AddRange adds these same Modifier objects to each new list.
        /// </summary>
        private static readonly Modifier[] standardModifiers = {
            new Modifier("Angreifer rennt", -2),
            new Modifier("Angreifer benutzt die schwache Hand", -2),
            new Modifier("Angreifer im Nahkampf gebunden", -3),
            new Modifier("Angreifer in fahrendem Fahrzeug", -2),
            new Modifier("Angreifer feuert aus der Deckung", -1),
            new Modifier("Blindfeuer", -6),
            new Modifier("Gezielter Schuss", -4),
            new Modifier("Ziel in Teildeckung", -2),
            new Modifier("Ziel in guter Deckung", -4),
            new Modifier("Schlechtes Licht / leichter Nebel", -1),
            new Modifier("Teilweise Dunkelheit / mittlerer Nebel", -2),
            new Modifier("Völlige Dunkelheit / dichter Rauch", -6),
            new Modifier("Blendung", -1),
            new Modifier("Smartgun-Verbindung", 2),
            new Modifier("Lasermarkierer", 1),
            new Modifier("Gezielt (einfache Handlung)", 1),
        };

        public ModifierList()
        {
            // Reset on each construction, so the flag describes only the latest instance.
            IsInvalid = false;
            try
            {
                InitializeComponent();
                listModifiers.Items.AddRange(standardModifiers);
                // Fills the label at once, before any check or value change; with nothing ticked
                // and a free value of 0 it reads Summe: 0.
                updateTotal();
            }
            catch (Exception e)
            {
                IsInvalid = true;
                MessageBox.Show(e.Message, Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public int getTotalModifiers()
        {
            // NumericUpDown holds a decimal; its range of -30 to 30 fits an int.
            int sum = Decimal.ToInt32(numOther.Value);
            foreach (Modifier m in listModifiers.CheckedItems)
            {
                sum += m.Value;
            }
            return sum;
        }

        private void updateTotal()
        {
            showTotal(getTotalModifiers());
        }

        private void showTotal(int total)
        {
            labelTotal.Text = String.Format("Summe: {0:+0;-0;0}", total);
        }

        private void listModifiers_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // the checked state changes only after this event
            int value = ((Modifier)listModifiers.Items[e.Index]).Value;
            int total = getTotalModifiers();
            // Example: with nothing ticked, ticking Blindfeuer (-6) adds -6 and shows -6.
            // Unticking it then still counts it in the sum (-6), subtracts -6 and shows 0.
            if (e.NewValue == CheckState.Checked && e.CurrentValue != CheckState.Checked)
                total += value;
            else if (e.NewValue != CheckState.Checked && e.CurrentValue == CheckState.Checked)
                total -= value;
            showTotal(total);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listModifiers = new CheckedListBox();
            this.labelOther = new Label();
            this.numOther = new NumericUpDown();
            this.labelTotal = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            ((ISupportInitialize)this.numOther).BeginInit();
            this.SuspendLayout();
            // 
            // listModifiers
            // 
            this.listModifiers.BackColor = Color.Black;
            this.listModifiers.CheckOnClick = true;
            this.listModifiers.ForeColor = Color.Lime;
            this.listModifiers.Location = new Point(12, 12);
            this.listModifiers.Name = "listModifiers";
            this.listModifiers.Size = new Size(300, 260);
            this.listModifiers.TabIndex = 0;
            this.listModifiers.ItemCheck += new ItemCheckEventHandler(this.listModifiers_ItemCheck);
            // 
            // labelOther
            // 
            this.labelOther.BackColor = Color.Transparent;
            this.labelOther.Location = new Point(12, 284);
            this.labelOther.Name = "labelOther";
            this.labelOther.Size = new Size(150, 20);
            this.labelOther.Text = "sonstige Modifikatoren:";
            // 
            // numOther
            // 
            this.numOther.Location = new Point(170, 282);
            this.numOther.Maximum = new decimal(30);
            this.numOther.Minimum = new decimal(-30);
            this.numOther.Name = "numOther";
            this.numOther.Size = new Size(60, 20);
            this.numOther.TabIndex = 1;
            this.numOther.ValueChanged += new EventHandler(delegate { updateTotal(); });
            // 
            // labelTotal
            // 
            this.labelTotal.BackColor = Color.Transparent;
            this.labelTotal.Font = new Font("Arial Black", 10F);
            this.labelTotal.Location = new Point(12, 310);
            this.labelTotal.Name = "labelTotal";
            this.labelTotal.Size = new Size(300, 22);
            // 
            // buttonOK
            // 
            this.buttonOK.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.ForeColor = Color.Black;
            this.buttonOK.Location = new Point(60, 340);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(90, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = Color.FromArgb(255, 192, 192);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.ForeColor = Color.Black;
            this.buttonCancel.Location = new Point(174, 340);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(90, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // ModifierList
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(324, 374);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelTotal);
            this.Controls.Add(this.numOther);
            this.Controls.Add(this.labelOther);
            this.Controls.Add(this.listModifiers);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModifierList";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Modifikatoren";
            ((ISupportInitialize)this.numOther).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
