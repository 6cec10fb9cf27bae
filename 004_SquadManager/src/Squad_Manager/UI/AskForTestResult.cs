using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Squad_Manager.UI
{
    /// <summary>
    /// Asks the player of a character for the result of a test he rolled himself:
    /// the hits and whether it was a glitch.
    /// </summary>
    public class AskForTestResult : Form
    {
        private IContainer components;
        private Button buttonOK;
        private Label labelCharName;
        private Label labelTest;
        private Label labelHits;
        private NumericUpDown numHits;
        private CheckBox checkGlitch;

        public AskForTestResult(string charName, string firstName, int firstValue, string secondName, int secondValue, int modifier)
        {
            InitializeComponent();
            labelCharName.Text = charName;
            int pool = Math.Max(0, firstValue + secondValue + modifier);
            labelTest.Text = String.Format("{0} ({1}) + {2} ({3}) {4:+0;-0;+0}\r\n= {5} Würfel", firstName, firstValue, secondName, secondValue, modifier, pool);
            numHits.Maximum = Math.Max(pool, 1) + 10;
        }

        public int Hits
        {
            get { return Decimal.ToInt32(numHits.Value); }
        }

        public bool WasGlitch
        {
            get { return checkGlitch.Checked; }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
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
            this.labelCharName = new Label();
            this.labelTest = new Label();
            this.labelHits = new Label();
            this.numHits = new NumericUpDown();
            this.checkGlitch = new CheckBox();
            ((ISupportInitialize)this.numHits).BeginInit();
            this.SuspendLayout();
            // 
            // labelCharName
            // 
            this.labelCharName.BackColor = Color.Transparent;
            this.labelCharName.Font = new Font("Arial Black", 12F);
            this.labelCharName.Location = new Point(12, 9);
            this.labelCharName.Name = "labelCharName";
            this.labelCharName.Size = new Size(260, 26);
            this.labelCharName.TextAlign = ContentAlignment.TopCenter;
            // 
            // labelTest
            // 
            this.labelTest.BackColor = Color.Transparent;
            this.labelTest.Location = new Point(12, 40);
            this.labelTest.Name = "labelTest";
            this.labelTest.Size = new Size(260, 32);
            this.labelTest.TextAlign = ContentAlignment.TopCenter;
            // 
            // labelHits
            // 
            this.labelHits.BackColor = Color.Transparent;
            this.labelHits.Location = new Point(12, 82);
            this.labelHits.Name = "labelHits";
            this.labelHits.Size = new Size(120, 20);
            this.labelHits.Text = "Erfolge:";
            // 
            // numHits
            // 
            this.numHits.Location = new Point(140, 80);
            this.numHits.Name = "numHits";
            this.numHits.Size = new Size(60, 20);
            this.numHits.TabIndex = 0;
            // 
            // checkGlitch
            // 
            this.checkGlitch.BackColor = Color.Transparent;
            this.checkGlitch.Location = new Point(12, 108);
            this.checkGlitch.Name = "checkGlitch";
            this.checkGlitch.Size = new Size(260, 20);
            this.checkGlitch.TabIndex = 1;
            this.checkGlitch.Text = "Patzer";
            this.checkGlitch.UseVisualStyleBackColor = false;
            // 
            // buttonOK
            // 
            this.buttonOK.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonOK.ForeColor = Color.Black;
            this.buttonOK.Location = new Point(97, 138);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(90, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // AskForTestResult
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.ClientSize = new Size(284, 172);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.checkGlitch);
            this.Controls.Add(this.numHits);
            this.Controls.Add(this.labelHits);
            this.Controls.Add(this.labelTest);
            this.Controls.Add(this.labelCharName);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AskForTestResult";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Probenergebnis";
            ((ISupportInitialize)this.numHits).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
