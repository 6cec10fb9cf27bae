/*
 * Shows a small dialog with a character's name and an editable initiative value. The caller fills
 * it through setNameAndIni and reads the typed number back through getIni after it closes. While
 * the dialog is the active window, the main form's text input is blocked; it is released when the
 * dialog is deactivated.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Squad_Manager.UI
{
    public class AskForInitiative : Form
    {
        private IContainer components;
        private Button buttonOK;
        private Label label1;
        private Label labelCharName;
        private Label label3;
        private Label label4;
        private TextBox textIni;

        public AskForInitiative()
        {
            InitializeComponent();
        }
        public void setNameAndIni(string name, int ini)
        {
            labelCharName.Text = name;
            textIni.Text = ini.ToString();
        }
        public int getIni()
        {
            // Parses the box text as it stands, so empty or non-numeric text throws a
            // FormatException here.
            return Convert.ToInt32(textIni.Text);
        }

        public void AskForInitiative_Enter(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(true);
        }

        public void AskForInitiative_Leave(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(false);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Sets OK explicitly, overriding the Cancel result the designer assigns to this
            // button.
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AskForInitiative));
            this.buttonOK = new Button();
            this.label1 = new Label();
            this.labelCharName = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.textIni = new TextBox();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonOK.DialogResult = DialogResult.Cancel;
            this.buttonOK.ForeColor = Color.Black;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = Color.Transparent;
            this.label1.Name = "label1";
            // 
            // labelCharName
            // 
            resources.ApplyResources(this.labelCharName, "labelCharName");
            this.labelCharName.BackColor = Color.Transparent;
            this.labelCharName.Name = "labelCharName";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = Color.Transparent;
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = Color.Transparent;
            this.label4.Name = "label4";
            // 
            // textIni
            // 
            resources.ApplyResources(this.textIni, "textIni");
            this.textIni.Name = "textIni";
            // 
            // AskForInitiative
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.CancelButton = this.buttonOK;
            this.Controls.Add(this.textIni);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.labelCharName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonOK);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AskForInitiative";
            this.ShowInTaskbar = false;
            this.Activated += new EventHandler(this.AskForInitiative_Enter);
            this.Deactivate += new EventHandler(this.AskForInitiative_Leave);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
