using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Squad_Manager.Equipment;

namespace Squad_Manager.UI
{
    /// <summary>
    /// Asks the game master for the range class of an attack when no calibrated map gives the distance.
    /// </summary>
    public class AskForDistance : Form
    {
        private IContainer components;
        private Button buttonOK;
        private Label labelAttack;
        private RadioButton[] radios;

        private static readonly Weapon.Range[] ranges = {
            Weapon.Range.TOO_SHORT, Weapon.Range.SHORT, Weapon.Range.MEDIUM,
            Weapon.Range.FAR, Weapon.Range.EXTREME, Weapon.Range.UNREACHABLE };
        private static readonly string[] rangeNames = {
            "zu nah (unter der Mindestentfernung)", "kurz", "mittel",
            "weit", "extrem", "außer Reichweite" };

        public AskForDistance(string attacker, string target, string weaponName)
        {
            InitializeComponent();
            labelAttack.Text = String.Format("{0} greift {1} mit {2} an.\r\nWie weit ist das Ziel entfernt?", attacker, target, weaponName);
        }

        public Weapon.Range Range
        {
            get
            {
                for (int i = 0; i < radios.Length; i++)
                {
                    if (radios[i].Checked)
                        return ranges[i];
                }
                return Weapon.Range.UNKNOWN;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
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

        private void InitializeComponent()
        {
            this.buttonOK = new Button();
            this.labelAttack = new Label();
            this.radios = new RadioButton[ranges.Length];
            this.SuspendLayout();
            // 
            // labelAttack
            // 
            this.labelAttack.BackColor = Color.Transparent;
            this.labelAttack.Location = new Point(12, 9);
            this.labelAttack.Name = "labelAttack";
            this.labelAttack.Size = new Size(260, 56);
            this.Controls.Add(this.labelAttack);
            // 
            // radios
            // 
            for (int i = 0; i < ranges.Length; i++)
            {
                this.radios[i] = new RadioButton();
                this.radios[i].BackColor = Color.Transparent;
                this.radios[i].Location = new Point(24, 70 + i * 22);
                this.radios[i].Name = "radio" + ranges[i];
                this.radios[i].Size = new Size(248, 20);
                this.radios[i].TabIndex = i;
                this.radios[i].Text = rangeNames[i];
                this.radios[i].Checked = (ranges[i] == Weapon.Range.SHORT);
                this.radios[i].UseVisualStyleBackColor = false;
                this.Controls.Add(this.radios[i]);
            }
            // 
            // buttonOK
            // 
            this.buttonOK.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonOK.ForeColor = Color.Black;
            this.buttonOK.Location = new Point(97, 206);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(90, 23);
            this.buttonOK.TabIndex = ranges.Length;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.Controls.Add(this.buttonOK);
            // 
            // AskForDistance
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.ClientSize = new Size(284, 240);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AskForDistance";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Entfernung";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
