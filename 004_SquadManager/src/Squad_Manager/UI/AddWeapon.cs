/*
 * Dialog that collects one weapon's values for a character. The constructor fills the combo boxes
 * from enums, leaving out UNKNOWN and BORDER_ARSENAL_2070 and showing Arsenal damage types only
 * when that rulebook is on, then sets defaults. A caller may call loadWeapon to prefill the
 * controls from an existing weapon. After OK, getWeapon writes every control back onto that
 * weapon, or onto a new one. select finds combo items by enum value for all three kinds of combo.
 * Choosing a weapon type also moves the range type to match and shows the character's skill for
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Squad_Manager.Actors;
using Squad_Manager.Equipment;

namespace Squad_Manager.UI
{
    /// <summary>
    /// Enters a new weapon for a character or changes one (loadWeapon): values, damage type,
    /// recoil compensation, ammunition, fire modes, modifications and comment.
    /// </summary>
    public class AddWeapon : Form
    {
        private IContainer components;
        private TextBox textName;
        private ComboBox comboType;
        private ComboBox comboRangeType;
        private Label labelSkill;
        private NumericUpDown numDV;
        private CheckBox checkStun;
        private NumericUpDown numAP;
        private ComboBox comboDamage;
        private NumericUpDown numRC;
        private NumericUpDown numRCadd;
        private NumericUpDown numAmmoSize;
        private ComboBox comboAmmoType;
        /// <summary>
        /// Indexed in parallel with fireModes: box i stands for fireModes[i].
        /// </summary>
        private CheckBox[] checkFireModes;
        private CheckBox checkHV;
        /// <summary>
        /// Indexed in parallel with modifications and modificationNames.
        /// </summary>
        private CheckBox[] checkMods;
        private TextBox textComment;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// May be null; the skill label then reports that no skill was found.
        /// </summary>
        private CharManager m_char;
        /// <summary>
        /// Null while entering a new weapon; set by loadWeapon so getWeapon changes this object
        /// instead of creating one.
        /// </summary>
        private Weapon m_loaded;

        /// <summary>
        /// The order fixes the checkbox order and the fallback order in getWeapon; index 1,
        /// SemiAutomatic, is checked by default.
        /// </summary>
        private static readonly Weapon.FireModeFlag[] fireModes = {
            Weapon.FireModeFlag.SingleShot, Weapon.FireModeFlag.SemiAutomatic,
            Weapon.FireModeFlag.BurstFire, Weapon.FireModeFlag.FullAuto };
        private static readonly Weapon.SpecialModificationFlag[] modifications = {
            Weapon.SpecialModificationFlag.Airburst, Weapon.SpecialModificationFlag.Scope,
            Weapon.SpecialModificationFlag.LaserSight, Weapon.SpecialModificationFlag.Smartgun,
            Weapon.SpecialModificationFlag.SpeedLoader };
        /// <summary>
        /// Checkbox labels, same length and order as modifications.
        /// </summary>
        private static readonly string[] modificationNames = {
            "Airburst-Link", "Zielfernrohr", "Lasermarkierer", "Smartgun", "Schnelllader" };

        /// <param name="character">the character who gets the weapon (for the skill shown)</param>
        public AddWeapon(CharManager character)
        {
            m_char = character;
            InitializeComponent();
            foreach (Weapon.WeaponType t in Enum.GetValues(typeof(Weapon.WeaponType)))
            {
                if (t != Weapon.WeaponType.UNKNOWN && t != Weapon.WeaponType.BORDER_ARSENAL_2070)
                {
                    comboType.Items.Add(new Weapon.WeaponTypeHelper(t));
                    comboRangeType.Items.Add(new Weapon.WeaponTypeHelper(t));
                }
            }
            foreach (Weapon.DamageType dt in Enum.GetValues(typeof(Weapon.DamageType)))
            {
                if (dt == Weapon.DamageType.BEGIN_ARSENAL || dt == Weapon.DamageType.END_ARSENAL)
                    continue;
                // Damage types strictly between the BEGIN_ARSENAL and END_ARSENAL markers appear
                // only with the Arsenal rulebook active; the markers themselves were skipped just
                // above.
                if (dt < Weapon.DamageType.BEGIN_ARSENAL || dt > Weapon.DamageType.END_ARSENAL || Options.isRulebookActive(Options.Rulebook.Arsenal))
                    comboDamage.Items.Add(new Weapon.DamageTypeHelper(dt));
            }
            foreach (Weapon.AmmunitionType at in Enum.GetValues(typeof(Weapon.AmmunitionType)))
            {
                comboAmmoType.Items.Add(new Weapon.AmmunitionTypeHelper(at));
            }
            // Selecting a type raises comboType_SelectedIndexChanged, which also sets the range
            // type and fills the skill label.
            select(comboType, Weapon.WeaponType.HeavyPistol);
            select(comboRangeType, Weapon.WeaponType.HeavyPistol);
            select(comboDamage, Weapon.DamageType.Bullets);
            select(comboAmmoType, Weapon.AmmunitionType.Clip);
            numDV.Value = 5;
            numAmmoSize.Value = 10;
            checkFireModes[1].Checked = true;
        }

        /// <summary>Shows the weapon to change; getWeapon() changes it when the dialog was closed with OK.</summary>
        public void loadWeapon(Weapon w)
        {
            m_loaded = w;
            Text = "Waffe ändern";
            textName.Text = w.Name;
            select(comboType, w.Type);
            select(comboRangeType, w.RangeType);
            // Clamped to the control's range of 1 to 30, because NumericUpDown throws on
            // out-of-range values; a PureDV of 35 shows as 30.
            numDV.Value = Math.Max(numDV.Minimum, Math.Min(w.PureDV, numDV.Maximum));
            checkStun.Checked = !w.PureIsPhysical;
            numAP.Value = Math.Max(numAP.Minimum, Math.Min(w.PureAP, numAP.Maximum));
            // A damage type missing from the list, such as an Arsenal type with that rulebook off,
            // is appended so the weapon keeps it.
            if (!select(comboDamage, w.PureDamage))
            {
                comboDamage.Items.Add(new Weapon.DamageTypeHelper(w.PureDamage));
                select(comboDamage, w.PureDamage);
            }
            numRC.Value = Math.Min(w.RC, (int)numRC.Maximum);
            numRCadd.Value = Math.Min(w.RcAdditional, (int)numRCadd.Maximum);
            numAmmoSize.Value = Math.Max(numAmmoSize.Minimum, Math.Min(w.AmmoSize, numAmmoSize.Maximum));
            select(comboAmmoType, w.AmmoType);
            for (int i = 0; i < fireModes.Length; i++)
                checkFireModes[i].Checked = w.hasFireMode(fireModes[i]);
            checkHV.Checked = w.IsHighVelocity;
            for (int i = 0; i < modifications.Length; i++)
                checkMods[i].Checked = w.hasModification(modifications[i]);
            // A null comment is shown as empty text.
            textComment.Text = w.Comment ?? "";
        }

        /// <summary>The weapon as entered: the loaded one changed, or a new one.</summary>
        public Weapon getWeapon()
        {
            // The cast relies on a type always being selected, which the constructor's defaults
            // ensure.
            Weapon.WeaponType type = ((Weapon.WeaponTypeHelper)comboType.SelectedItem).t;
            Weapon w = m_loaded;
            if (w == null)
                w = new Weapon(textName.Text.Trim(), Decimal.ToInt32(numDV.Value), Decimal.ToInt32(numAP.Value), !checkStun.Checked, type);
            w.Name = textName.Text.Trim();
            w.Type = type;
            w.RangeType = ((Weapon.WeaponTypeHelper)comboRangeType.SelectedItem).t;
            w.DV = Decimal.ToInt32(numDV.Value);
            w.IsPhysical = !checkStun.Checked;
            // AP is assigned before Damage so that the damage setter has the last word on AP.
            w.AP = Decimal.ToInt32(numAP.Value);
            w.Damage = ((Weapon.DamageTypeHelper)comboDamage.SelectedItem).t;     // sets AP 0 for chemical, fire, electrical, laser
            w.RC = Decimal.ToInt32(numRC.Value);
            w.RcAdditional = Decimal.ToInt32(numRCadd.Value);
            w.AmmoSize = Decimal.ToInt32(numAmmoSize.Value);
            w.AmmoType = ((Weapon.AmmunitionTypeHelper)comboAmmoType.SelectedItem).t;
            // All modes are cleared, then only the checked ones are added back, so unchecking
            // removes a mode.
            w.clearFireMode(Weapon.FireModeFlag.ALL);
            Weapon.FireModeFlag first = Weapon.FireModeFlag.NONE;
            for (int i = 0; i < fireModes.Length; i++)
            {
                if (checkFireModes[i].Checked)
                {
                    w.addFireMode(fireModes[i]);
                    if (first == Weapon.FireModeFlag.NONE)
                        first = fireModes[i];
                }
            }
            // The current mode is kept if it is still allowed; otherwise the first checked mode in
            // fireModes order is taken. For example, FullAuto current with only SingleShot and
            // BurstFire checked becomes SingleShot. With nothing checked it becomes NONE.
            if (!w.hasFireMode(w.CurrentFireMode) || w.CurrentFireMode == Weapon.FireModeFlag.NONE)
                w.CurrentFireMode = first;
            w.IsHighVelocity = checkHV.Checked;
            w.clearModification(Weapon.SpecialModificationFlag.ALL);
            for (int i = 0; i < modifications.Length; i++)
            {
                if (checkMods[i].Checked)
                    w.addModification(modifications[i]);
            }
            w.Comment = textComment.Text;
            return w;
        }

        /// <summary>
        /// Unwraps each item's enum value; any item that is neither a weapon-type nor a damage-type
        /// helper is cast as an ammunition helper. Boxed enums are equal only when type and value
        /// match. Returns false and leaves the selection unchanged when nothing matches.
        /// </summary>
        private static bool select(ComboBox combo, object value)
        {
            foreach (object item in combo.Items)
            {
                object t = (item is Weapon.WeaponTypeHelper) ? (object)((Weapon.WeaponTypeHelper)item).t
                    : (item is Weapon.DamageTypeHelper) ? (object)((Weapon.DamageTypeHelper)item).t
                    : (object)((Weapon.AmmunitionTypeHelper)item).t;
                if (t.Equals(value))
                {
                    combo.SelectedItem = item;
                    return true;
                }
            }
            return false;
        }

        private void comboType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards against a cleared selection.
            if (comboType.SelectedItem == null)
                return;
            Weapon.WeaponType t = ((Weapon.WeaponTypeHelper)comboType.SelectedItem).t;
            select(comboRangeType, t);
            // A throwaway weapon of the chosen type is built only to ask for its required skill
            // name.
            string skillName = new Weapon("", 1, 0, true, t).getRequiredSkillName();
            Skill s = (m_char != null) ? m_char.C.searchSkill(skillName) : null;
            labelSkill.Text = (s != null) ? String.Format("{0} {1} ({2} Würfel)", skillName, s.Rank, s.getTotalDice(false))
                                          : String.Format("{0} (keine Fertigkeit)", skillName);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Runs before the dialog closes, ahead of any read of the numeric fields by getWeapon.
            ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
            // An empty or blank name keeps the dialog open and focuses the name box.
            if (textName.Text.Trim().Length == 0)
            {
                textName.Focus();
                return;
            }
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
            // Shifted down 3 pixels to line up with the input control on the same row.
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
            n.Size = new Size(55, 20);
            // Taking the control count as TabIndex makes the tab order follow creation order.
            n.TabIndex = this.Controls.Count;
            ((ISupportInitialize)n).EndInit();
            this.Controls.Add(n);
            return n;
        }

        private ComboBox addCombo(int x, int y, int width)
        {
            ComboBox c = new ComboBox();
            c.DropDownStyle = ComboBoxStyle.DropDownList;
            c.Location = new Point(x, y);
            c.MaxDropDownItems = 20;
            c.Size = new Size(width, 21);
            c.TabIndex = this.Controls.Count;
            this.Controls.Add(c);
            return c;
        }

        private CheckBox addCheck(string text, int x, int y, int width)
        {
            CheckBox c = new CheckBox();
            c.BackColor = Color.Transparent;
            c.Location = new Point(x, y);
            c.Size = new Size(width, 20);
            c.TabIndex = this.Controls.Count;
            c.Text = text;
            c.UseVisualStyleBackColor = false;
            this.Controls.Add(c);
            return c;
        }

        /// <summary>
        /// Builds the controls top to bottom. It must run before the constructor fills the combos
        /// and arrays, and the type combo's handler is attached here, before any selection is made.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            addLabel("Name:", 12, 12, 100);
            this.textName = new TextBox();
            this.textName.Location = new Point(120, 12);
            this.textName.Name = "textName";
            this.textName.Size = new Size(300, 20);
            this.textName.TabIndex = this.Controls.Count;
            this.Controls.Add(this.textName);

            addLabel("Waffentyp:", 12, 40, 100);
            this.comboType = addCombo(120, 40, 200);
            this.comboType.SelectedIndexChanged += new EventHandler(this.comboType_SelectedIndexChanged);
            this.labelSkill = new Label();
            this.labelSkill.BackColor = Color.Transparent;
            this.labelSkill.Location = new Point(120, 64);
            this.labelSkill.Size = new Size(300, 18);
            this.Controls.Add(this.labelSkill);
            addLabel("Reichweite wie:", 12, 86, 100);
            this.comboRangeType = addCombo(120, 86, 200);

            addLabel("Schaden (DV):", 12, 116, 100);
            this.numDV = addNumber(120, 116, 1, 30);
            this.checkStun = addCheck("Geistiger Schaden", 190, 116, 140);
            addLabel("Panzerbrechend:", 12, 142, 100);
            this.numAP = addNumber(120, 142, -10, 10);
            addLabel("Schadensart:", 12, 168, 100);
            this.comboDamage = addCombo(120, 168, 200);

            addLabel("Rückstoßkomp.:", 12, 198, 100);
            this.numRC = addNumber(120, 198, 0, 20);
            addLabel("zusätzlich:", 190, 198, 70);
            this.numRCadd = addNumber(265, 198, 0, 20);

            addLabel("Munition:", 12, 228, 100);
            this.numAmmoSize = addNumber(120, 228, 1, 500);
            this.comboAmmoType = addCombo(190, 228, 130);

            addLabel("Feuermodi:", 12, 258, 100);
            this.checkFireModes = new CheckBox[fireModes.Length];
            for (int i = 0; i < fireModes.Length; i++)
                this.checkFireModes[i] = addCheck(Weapon.getSingleFireModeString(fireModes[i]), 120 + i * 50, 258, 48);
            this.checkHV = addCheck("HV", 320, 258, 60);

            addLabel("Modifikationen:", 12, 284, 100);
            this.checkMods = new CheckBox[modifications.Length];
            for (int i = 0; i < modifications.Length; i++)
                this.checkMods[i] = addCheck(modificationNames[i], 120 + (i % 3) * 105, 284 + (i / 3) * 22, 104);

            addLabel("Kommentar:", 12, 334, 100);
            this.textComment = new TextBox();
            this.textComment.Location = new Point(120, 334);
            this.textComment.Multiline = true;
            this.textComment.Name = "textComment";
            this.textComment.Size = new Size(300, 50);
            this.textComment.TabIndex = this.Controls.Count;
            this.Controls.Add(this.textComment);
            // 
            // buttonOK
            // 
            this.buttonOK = new Button();
            this.buttonOK.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonOK.ForeColor = Color.Black;
            this.buttonOK.Location = new Point(120, 396);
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
            this.buttonCancel.Location = new Point(230, 396);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(90, 23);
            this.buttonCancel.TabIndex = this.Controls.Count;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.Controls.Add(this.buttonCancel);
            // 
            // AddWeapon
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(454, 430);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddWeapon";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Waffe hinzufügen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
