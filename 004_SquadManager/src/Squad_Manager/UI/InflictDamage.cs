/*
 * Provides a dialog that collects the parameters of an incoming attack. It gathers the damage
 * value, hits, armor penetration, physical or stun damage, defense options, Edge use and a special
 * damage type, and the caller reads these through the getters once the dialog closes with OK. The
 * special-type list is built from Weapon.DamageType in the constructor. Each selection
 * reconfigures which damage kind and AP controls are usable. While the dialog is active, the main
 * form's text input is blocked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Squad_Manager.Equipment;

namespace Squad_Manager.UI
{
    public class InflictDamage : Form
    {
        private IContainer components;
        private Label label1;
        private Label label2;
        private Label lblAP;
        private Button buttonOK;
        private Button buttonCancel;
        private RadioButton radioP;
        private RadioButton radioS;
        private NumericUpDown numDV;
        private NumericUpDown numHits;
        private NumericUpDown numAP;
        private Label label4;
        private CheckBox checkFullDefense;
        private CheckBox checkEdge;
        private Label labelEdge;
        private CheckBox checkNoDefense;
        private ComboBox comboSpec;

        public InflictDamage()
        {
            InitializeComponent();
            comboSpec.Items.Clear();
            foreach (Weapon.DamageType dt in Enum.GetValues(typeof(Weapon.DamageType)))
            {
                switch (dt)
                {
                    case Weapon.DamageType.BEGIN_ARSENAL: break;
                    case Weapon.DamageType.END_ARSENAL: break;
                    default:
                        // Types ordered outside the BEGIN_ARSENAL..END_ARSENAL markers are always
                        // listed, and those between them only when the Arsenal rulebook is active.
                        // The two markers themselves never appear.
                        if (dt < Weapon.DamageType.BEGIN_ARSENAL || dt > Weapon.DamageType.END_ARSENAL || Options.isRulebookActive(Options.Rulebook.Arsenal))
                            comboSpec.Items.Add(new Weapon.DamageTypeHelper(dt));
                        break;
                }
            }
            // Selecting the first entry fires comboSpec_SelectedIndexChanged, because
            // InitializeComponent already attached it. The radios and AP controls therefore start
            // in the state that entry requires.
            comboSpec.SelectedIndex = 0;
        }
        public void remainingEdge(int edge)
        {
            // Fills the placeholder in the label's resource text with the edge count. The Edge
            // controls are enabled only for a positive count and otherwise keep their designer
            // state.
            labelEdge.Text = String.Format(labelEdge.Text, edge);
            if (edge > 0)
            {
                checkEdge.Enabled = true;
                labelEdge.Enabled = true;
            }
        }
        /// <summary>
        /// numDV has a minimum of 1 and starts at 5, numHits ranges from 1 to 30, and numAP ranges
        /// from -20 to 20. Each getter truncates the decimal value to int.
        /// </summary>
        public int getDV()
        {
            return (int)numDV.Value;
        }
        public int getAP()
        {
            return (int)numAP.Value;
        }
        public int getHits()
        {
            return (int)numHits.Value;
        }
        public bool isStun()
        {
            return radioS.Checked;
        }
        public bool fullDefense()
        {
            return checkFullDefense.Checked;
        }
        public bool allowDefense()
        {
            return !checkNoDefense.Checked;
        }
        public bool useEdge()
        {
            return checkEdge.Checked;
        }
        public Weapon.DamageType getSpecialType()
        {
            // The cast holds because the constructor adds only DamageTypeHelper items to the list.
            return ((Weapon.DamageTypeHelper)comboSpec.SelectedItem).t;
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The whole form is passed to the helper before the result is set and the form closes,
            // so anything it does to the controls happens before the caller reads them.
            ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        public void comboSpec_SelectedIndexChanged(object sender, EventArgs e)
        {
            Weapon.DamageType dt = getSpecialType();
            // AP is re-enabled first so that leaving Fire, Laser or Electrical restores it.
            // Disabling numAP never resets its value, and getAP still returns it. Types with no
            // case leave the radio states from the previous selection.
            numAP.Enabled = true;
            lblAP.Enabled = true;
            switch (dt)
            {
                case Weapon.DamageType.Bullets:
                case Weapon.DamageType.Blunt:
                case Weapon.DamageType.Explosives:
                case Weapon.DamageType.Chemical:
                    radioP.Enabled = true;
                    radioS.Enabled = true;
                    break;
                case Weapon.DamageType.Fire:
                case Weapon.DamageType.Laser:
                    numAP.Enabled = false;
                    lblAP.Enabled = false;
                    // Fire and Laser force physical damage and disable stun. For example, choosing
                    // Laser checks radioP and greys out radioS and AP.
                    radioP.Checked = true;
                    radioP.Enabled = true;
                    radioS.Enabled = false;
                    break;
                case Weapon.DamageType.FlechetteOnly:
                case Weapon.DamageType.Gauss:
                    radioP.Checked = true;
                    radioP.Enabled = true;
                    radioS.Enabled = false;
                    break;
                case Weapon.DamageType.Electrical:
                    numAP.Enabled = false;
                    lblAP.Enabled = false;
                    radioS.Checked = true;
                    radioP.Enabled = false;
                    radioS.Enabled = true;
                    break;
            }
        }

        private void checkFullDefense_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking the other box fires its handler, but that handler does nothing because
            // its box is now unchecked. This keeps the two defense options mutually exclusive
            // without looping.
            if (checkFullDefense.Checked)
                checkNoDefense.Checked = false;
        }

        private void checkNoDefense_CheckedChanged(object sender, EventArgs e)
        {
            if (checkNoDefense.Checked)
                checkFullDefense.Checked = false;
        }

        private void InflictDamage_Activated(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(true);
        }

        private void InflictDamage_Deactivate(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(false);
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InflictDamage));
            this.label1 = new Label();
            this.label2 = new Label();
            this.lblAP = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.radioP = new RadioButton();
            this.radioS = new RadioButton();
            this.numDV = new NumericUpDown();
            this.numHits = new NumericUpDown();
            this.numAP = new NumericUpDown();
            this.label4 = new Label();
            this.checkFullDefense = new CheckBox();
            this.checkEdge = new CheckBox();
            this.labelEdge = new Label();
            this.checkNoDefense = new CheckBox();
            this.comboSpec = new ComboBox();
            ((ISupportInitialize)(this.numDV)).BeginInit();
            ((ISupportInitialize)(this.numHits)).BeginInit();
            ((ISupportInitialize)(this.numAP)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = Color.Transparent;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = Color.Transparent;
            this.label2.Name = "label2";
            // 
            // lblAP
            // 
            resources.ApplyResources(this.lblAP, "lblAP");
            this.lblAP.BackColor = Color.Transparent;
            this.lblAP.Name = "lblAP";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonOK.ForeColor = Color.Black;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.ForeColor = Color.Black;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // radioP
            // 
            resources.ApplyResources(this.radioP, "radioP");
            this.radioP.BackColor = Color.Transparent;
            this.radioP.Checked = true;
            this.radioP.Name = "radioP";
            this.radioP.TabStop = true;
            this.radioP.UseVisualStyleBackColor = false;
            // 
            // radioS
            // 
            resources.ApplyResources(this.radioS, "radioS");
            this.radioS.BackColor = Color.Transparent;
            this.radioS.Name = "radioS";
            this.radioS.UseVisualStyleBackColor = false;
            // 
            // numDV
            // 
            resources.ApplyResources(this.numDV, "numDV");
            this.numDV.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numDV.Name = "numDV";
            this.numDV.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // numHits
            // 
            resources.ApplyResources(this.numHits, "numHits");
            this.numHits.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
            this.numHits.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numHits.Name = "numHits";
            this.numHits.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // numAP
            // 
            resources.ApplyResources(this.numAP, "numAP");
            this.numAP.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numAP.Minimum = new decimal(new int[] { 20, 0, 0, int.MinValue });
            this.numAP.Name = "numAP";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = Color.Transparent;
            this.label4.Name = "label4";
            // 
            // checkFullDefense
            // 
            resources.ApplyResources(this.checkFullDefense, "checkFullDefense");
            this.checkFullDefense.BackColor = Color.Transparent;
            this.checkFullDefense.Name = "checkFullDefense";
            this.checkFullDefense.UseVisualStyleBackColor = false;
            this.checkFullDefense.CheckedChanged += new EventHandler(this.checkFullDefense_CheckedChanged);
            // 
            // checkEdge
            // 
            resources.ApplyResources(this.checkEdge, "checkEdge");
            this.checkEdge.BackColor = Color.Transparent;
            this.checkEdge.Name = "checkEdge";
            this.checkEdge.UseVisualStyleBackColor = false;
            // 
            // labelEdge
            // 
            resources.ApplyResources(this.labelEdge, "labelEdge");
            this.labelEdge.BackColor = Color.Transparent;
            this.labelEdge.Name = "labelEdge";
            // 
            // checkNoDefense
            // 
            resources.ApplyResources(this.checkNoDefense, "checkNoDefense");
            this.checkNoDefense.BackColor = Color.Transparent;
            this.checkNoDefense.Name = "checkNoDefense";
            this.checkNoDefense.UseVisualStyleBackColor = false;
            this.checkNoDefense.CheckedChanged += new EventHandler(this.checkNoDefense_CheckedChanged);
            // 
            // comboSpec
            // 
            resources.ApplyResources(this.comboSpec, "comboSpec");
            this.comboSpec.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboSpec.FormattingEnabled = true;
            this.comboSpec.Name = "comboSpec";
            this.comboSpec.SelectedIndexChanged += new EventHandler(this.comboSpec_SelectedIndexChanged);
            // 
            // InflictDamage
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.comboSpec);
            this.Controls.Add(this.checkNoDefense);
            this.Controls.Add(this.labelEdge);
            this.Controls.Add(this.checkEdge);
            this.Controls.Add(this.checkFullDefense);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.numAP);
            this.Controls.Add(this.numHits);
            this.Controls.Add(this.numDV);
            this.Controls.Add(this.radioS);
            this.Controls.Add(this.radioP);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.lblAP);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "InflictDamage";
            this.ShowInTaskbar = false;
            this.Activated += new EventHandler(this.InflictDamage_Activated);
            this.Deactivate += new EventHandler(this.InflictDamage_Deactivate);
            ((ISupportInitialize)(this.numDV)).EndInit();
            ((ISupportInitialize)(this.numHits)).EndInit();
            ((ISupportInitialize)(this.numAP)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
