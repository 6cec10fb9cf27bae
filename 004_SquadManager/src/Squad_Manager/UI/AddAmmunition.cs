/*
 * A dialog for entering a new stack of ammunition or editing an existing one. Each constructor
 * first builds the controls and fills the lists. It then presets the fields, either with defaults
 * or from an existing Ammunition, and clamps numbers to each control's range. The OK handler
 * checks only that there is a name and a caliber before it closes with OK. The caller then reads
 * Ammo, which builds a new Ammunition from the current control values, so the object passed in is
 * not modified here.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Squad_Manager.Equipment;

namespace Squad_Manager.UI
{
    /// <summary>
    /// Enters a new stack of ammunition, or the values of one to change: name, caliber, amount,
    /// DV change (or fixed DV), AP change, damage type, physical/stun change and comment.
    /// </summary>
    public class AddAmmunition : Form
    {
        private IContainer components;
        private TextBox textName;
        private ComboBox comboCaliber;
        private NumericUpDown numAmount;
        private NumericUpDown numDV;
        private CheckBox checkDvFixed;
        private NumericUpDown numAP;
        private ComboBox comboDamage;
        private ComboBox comboChange;
        private TextBox textComment;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// The index in comboChange stands for a nullable bool: 0 is null (no change), 1 is true
        /// and 2 is false.
        /// </summary>
        private static readonly string[] changeNames = { "unverändert", "wird körperlich", "wird geistig" };

        public AddAmmunition(Weapon.WeaponType caliber, int stackSizeSuggestion)
        {
            InitializeComponent();
            fillLists();
            textName.Text = Messages.AmmoName_Regular;
            select(comboCaliber, caliber);
            // Setting NumericUpDown.Value outside its range throws, so the suggestion is clamped
            // first; a suggestion of 20000 becomes 10000 and -5 becomes 0.
            numAmount.Value = Math.Max(numAmount.Minimum, Math.Min(stackSizeSuggestion, numAmount.Maximum));
            select(comboDamage, Weapon.DamageType.Bullets);
            comboChange.SelectedIndex = 0;
        }

        /// <summary>Shows the values of the given ammunition; Ammo holds the changed ammunition after OK.</summary>
        public AddAmmunition(Ammunition a)
        {
            InitializeComponent();
            fillLists();
            Text = "Munition ändern";
            textName.Text = a.Name;
            select(comboCaliber, a.Caliber);
            numAmount.Value = Math.Min(a.Amount, numAmount.Maximum);
            // DV is clamped to -20..30 and AP to -20..20, so a stored DV of 40 shows as 30 and is
            // saved as 30 if OK is pressed.
            numDV.Value = Math.Max(numDV.Minimum, Math.Min(a.DvMod, numDV.Maximum));
            checkDvFixed.Checked = a.DvIsFixed;
            numAP.Value = Math.Max(numAP.Minimum, Math.Min(a.ApMod, numAP.Maximum));
            select(comboDamage, a.DamageType);
            // When ChangesPhysical is false, index 0 is chosen and ChangedPhysicalDamage is not
            // read; otherwise its true or false picks index 1 or 2.
            comboChange.SelectedIndex = !a.ChangesPhysical ? 0 : (a.ChangedPhysicalDamage.Value ? 1 : 2);
            textComment.Text = a.Comment ?? "";
        }

        /// <summary>The ammunition as entered.</summary>
        public Ammunition Ammo
        {
            get
            {
                // This reverses the mapping in the editing constructor: index 0 leaves null, 1
                // gives true and 2 gives false.
                bool? change = null;
                if (comboChange.SelectedIndex > 0)
                    change = (comboChange.SelectedIndex == 1);
                // Both casts need a selected item in their combo box; buttonOK_Click makes sure a
                // caliber is selected.
                return new Ammunition(textName.Text.Trim(),
                                      ((Weapon.WeaponTypeHelper)comboCaliber.SelectedItem).t,
                                      Decimal.ToInt32(numAmount.Value),
                                      Decimal.ToInt32(numDV.Value),
                                      Decimal.ToInt32(numAP.Value),
                                      ((Weapon.DamageTypeHelper)comboDamage.SelectedItem).t)
                {
                    DvIsFixed = checkDvFixed.Checked,
                    ChangedPhysicalDamage = change,
                    Comment = String.IsNullOrWhiteSpace(textComment.Text) ? null : textComment.Text
                };
            }
        }

        private void fillLists()
        {
            foreach (Weapon.WeaponType t in Enum.GetValues(typeof(Weapon.WeaponType)))
            {
                // BORDER_ARSENAL_2070 and UNKNOWN are never offered as calibers, and BEGIN_ARSENAL
                // and END_ARSENAL are never offered as damage types.
                if (t != Weapon.WeaponType.BORDER_ARSENAL_2070 && t != Weapon.WeaponType.UNKNOWN)
                    comboCaliber.Items.Add(new Weapon.WeaponTypeHelper(t));
            }
            foreach (Weapon.DamageType dt in Enum.GetValues(typeof(Weapon.DamageType)))
            {
                if (dt != Weapon.DamageType.BEGIN_ARSENAL && dt != Weapon.DamageType.END_ARSENAL)
                    comboDamage.Items.Add(new Weapon.DamageTypeHelper(dt));
            }
            comboChange.Items.AddRange(changeNames);
        }

        /// <summary>
        /// Selects the first item whose wrapped t equals value. Any item that is not a
        /// WeaponTypeHelper is cast as a DamageTypeHelper. If no item matches, the selection is
        /// left as it was.
        /// </summary>
        private static void select(ComboBox combo, object value)
        {
            foreach (object item in combo.Items)
            {
                object t = (item is Weapon.WeaponTypeHelper) ? (object)((Weapon.WeaponTypeHelper)item).t
                                                             : (object)((Weapon.DamageTypeHelper)item).t;
                if (t.Equals(value))
                {
                    combo.SelectedItem = item;
                    return;
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
            // An empty or whitespace-only name, or no caliber, keeps the dialog open and moves
            // focus to that field.
            if (textName.Text.Trim().Length == 0)
            {
                textName.Focus();
                return;
            }
            if (comboCaliber.SelectedItem == null)
            {
                comboCaliber.Focus();
                return;
            }
            // OK needs this explicit DialogResult, while Cancel works without a handler because
            // buttonCancel carries DialogResult.Cancel and is also the form's CancelButton.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void addLabel(string text, int x, int y, int width)
        {
            Label l = new Label();
            l.BackColor = Color.Transparent;
            l.Location = new Point(x, y + 3);
            l.Size = new Size(width, 18);
            l.Text = text;
            this.Controls.Add(l);
        }

        private NumericUpDown addNumber(int x, int y, int min, int max)
        {
            NumericUpDown n = new NumericUpDown();
            ((ISupportInitialize)n).BeginInit();
            n.Location = new Point(x, y);
            n.Minimum = min;
            n.Maximum = max;
            n.Size = new Size(60, 20);
            // TabIndex is the number of controls added so far, so the tab order follows the order
            // of creation in InitializeComponent.
            n.TabIndex = this.Controls.Count;
            ((ISupportInitialize)n).EndInit();
            this.Controls.Add(n);
            return n;
        }

        private ComboBox addCombo(int x, int y)
        {
            ComboBox c = new ComboBox();
            // DropDownList allows no typed text, so SelectedItem is either null or one of the
            // helper objects added by fillLists.
            c.DropDownStyle = ComboBoxStyle.DropDownList;
            c.Location = new Point(x, y);
            c.MaxDropDownItems = 20;
            c.Size = new Size(200, 21);
            c.TabIndex = this.Controls.Count;
            this.Controls.Add(c);
            return c;
        }

        /// <summary>
        /// The layout is built by hand in rows 28 pixels apart, starting at y=12, with each label
        /// at x=12 and its field at x=130.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            addLabel("Name:", 12, 12, 110);
            this.textName = new TextBox();
            this.textName.Location = new Point(130, 12);
            this.textName.Name = "textName";
            this.textName.Size = new Size(240, 20);
            this.textName.TabIndex = this.Controls.Count;
            this.Controls.Add(this.textName);

            addLabel("Kaliber:", 12, 40, 110);
            this.comboCaliber = addCombo(130, 40);
            addLabel("Anzahl:", 12, 68, 110);
            this.numAmount = addNumber(130, 68, 0, 10000);
            addLabel("Schaden (DV):", 12, 96, 110);
            this.numDV = addNumber(130, 96, -20, 30);
            this.checkDvFixed = new CheckBox();
            this.checkDvFixed.BackColor = Color.Transparent;
            this.checkDvFixed.Location = new Point(200, 96);
            this.checkDvFixed.Size = new Size(190, 20);
            this.checkDvFixed.TabIndex = this.Controls.Count;
            this.checkDvFixed.Text = "fester Wert statt Änderung";
            this.checkDvFixed.UseVisualStyleBackColor = false;
            this.Controls.Add(this.checkDvFixed);
            addLabel("Panzerbrechend:", 12, 124, 110);
            this.numAP = addNumber(130, 124, -20, 20);
            addLabel("Schadensart:", 12, 152, 110);
            this.comboDamage = addCombo(130, 152);
            addLabel("Schaden:", 12, 180, 110);
            this.comboChange = addCombo(130, 180);

            addLabel("Kommentar:", 12, 208, 110);
            this.textComment = new TextBox();
            this.textComment.Location = new Point(130, 208);
            this.textComment.Multiline = true;
            this.textComment.Name = "textComment";
            this.textComment.Size = new Size(240, 50);
            this.textComment.TabIndex = this.Controls.Count;
            this.Controls.Add(this.textComment);
            // 
            // buttonOK
            // 
            this.buttonOK = new Button();
            this.buttonOK.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonOK.ForeColor = Color.Black;
            this.buttonOK.Location = new Point(100, 270);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(90, 23);
            this.buttonOK.TabIndex = this.Controls.Count;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.Controls.Add(this.buttonOK);
            // 
            // buttonCancel
            // 
            this.buttonCancel = new Button();
            this.buttonCancel.BackColor = Color.FromArgb(255, 192, 192);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.ForeColor = Color.Black;
            this.buttonCancel.Location = new Point(210, 270);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(90, 23);
            this.buttonCancel.TabIndex = this.Controls.Count;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.Controls.Add(this.buttonCancel);
            // 
            // AddAmmunition
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(404, 304);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddAmmunition";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Munition";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
