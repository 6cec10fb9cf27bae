using System;
using System.Drawing;
using System.Windows.Forms;

namespace Squad_Manager.UI
{
    partial class CharacterBox
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        private PictureBox pictureFace;
        private Label labelName;
        private Label labelINItext;
        private Label labelDurchText;
        private ProgressBar progressDamage;
        private Label labelINI;
        private Label labelDurch;
        private ToolTip toolTip;
        private Label lblAdditional;

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CharacterBox));
            this.pictureFace = new System.Windows.Forms.PictureBox();
            this.labelName = new System.Windows.Forms.Label();
            this.labelINItext = new System.Windows.Forms.Label();
            this.labelDurchText = new System.Windows.Forms.Label();
            this.progressDamage = new System.Windows.Forms.ProgressBar();
            this.labelINI = new System.Windows.Forms.Label();
            this.labelDurch = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lblAdditional = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureFace)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureFace
            // 
            resources.ApplyResources(this.pictureFace, "pictureFace");
            this.pictureFace.BackColor = System.Drawing.Color.Transparent;
            this.pictureFace.BackgroundImage = global::Squad_Manager.Properties.Resources.Avatar;
            this.pictureFace.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureFace.Name = "pictureFace";
            this.pictureFace.TabStop = false;
            this.toolTip.SetToolTip(this.pictureFace, resources.GetString("pictureFace.ToolTip"));
            this.pictureFace.DoubleClick += new EventHandler(CharacterBox_DoubleClick);
            this.pictureFace.MouseDown += new MouseEventHandler(this.selectionClick);
            this.pictureFace.MouseMove += new MouseEventHandler(pictureFace_MouseMove);
            this.pictureFace.MouseUp += new MouseEventHandler(pictureFace_MouseUp);
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.AutoEllipsis = true;
            this.labelName.BackColor = System.Drawing.Color.Transparent;
            this.labelName.Name = "labelName";
            this.toolTip.SetToolTip(this.labelName, resources.GetString("labelName.ToolTip"));
            this.labelName.MouseDown += new MouseEventHandler(this.selectionClick);
            // 
            // labelINItext
            // 
            resources.ApplyResources(this.labelINItext, "labelINItext");
            this.labelINItext.BackColor = System.Drawing.Color.Transparent;
            this.labelINItext.Name = "labelINItext";
            this.toolTip.SetToolTip(this.labelINItext, resources.GetString("labelINItext.ToolTip"));
            this.labelINItext.MouseDown += new MouseEventHandler(this.selectionClick);
            // 
            // labelDurchText
            // 
            resources.ApplyResources(this.labelDurchText, "labelDurchText");
            this.labelDurchText.BackColor = System.Drawing.Color.Transparent;
            this.labelDurchText.Name = "labelDurchText";
            this.toolTip.SetToolTip(this.labelDurchText, resources.GetString("labelDurchText.ToolTip"));
            this.labelDurchText.MouseDown += new MouseEventHandler(this.selectionClick);
            // 
            // progressDamage
            // 
            resources.ApplyResources(this.progressDamage, "progressDamage");
            this.progressDamage.Name = "progressDamage";
            this.progressDamage.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.toolTip.SetToolTip(this.progressDamage, resources.GetString("progressDamage.ToolTip"));
            this.progressDamage.MouseDown += new MouseEventHandler(this.selectionClick);
            // 
            // labelINI
            // 
            resources.ApplyResources(this.labelINI, "labelINI");
            this.labelINI.BackColor = System.Drawing.Color.Transparent;
            this.labelINI.Name = "labelINI";
            this.toolTip.SetToolTip(this.labelINI, resources.GetString("labelINI.ToolTip"));
            this.labelINI.MouseDown += new MouseEventHandler(this.selectionClick);
            // 
            // labelDurch
            // 
            resources.ApplyResources(this.labelDurch, "labelDurch");
            this.labelDurch.BackColor = System.Drawing.Color.Transparent;
            this.labelDurch.Name = "labelDurch";
            this.toolTip.SetToolTip(this.labelDurch, resources.GetString("labelDurch.ToolTip"));
            this.labelDurch.MouseDown += new MouseEventHandler(this.selectionClick);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 20000;
            this.toolTip.BackColor = System.Drawing.Color.LightGray;
            this.toolTip.ForeColor = System.Drawing.Color.DarkGreen;
            this.toolTip.InitialDelay = 0;
            this.toolTip.ReshowDelay = 0;
            this.toolTip.ShowAlways = true;
            // 
            // lblAdditional
            // 
            resources.ApplyResources(this.lblAdditional, "lblAdditional");
            this.lblAdditional.AutoEllipsis = true;
            this.lblAdditional.BackColor = System.Drawing.Color.Transparent;
            this.lblAdditional.Name = "lblAdditional";
            this.lblAdditional.Tag = "";
            this.toolTip.SetToolTip(this.lblAdditional, resources.GetString("lblAdditional.ToolTip"));
            // 
            // CharacterBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.lblAdditional);
            this.Controls.Add(this.labelDurch);
            this.Controls.Add(this.labelINI);
            this.Controls.Add(this.progressDamage);
            this.Controls.Add(this.labelDurchText);
            this.Controls.Add(this.labelINItext);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.pictureFace);
            this.ForeColor = System.Drawing.Color.Lime;
            this.MaximumSize = new System.Drawing.Size(184, 0);
            this.MinimumSize = new System.Drawing.Size(184, 70);
            this.Name = "CharacterBox";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.DoubleClick += new EventHandler(CharacterBox_DoubleClick);
            this.MouseDown += new MouseEventHandler(CharacterBox_MouseDown);
            this.MouseMove += new MouseEventHandler(CharacterBox_MouseMove);
            this.MouseUp += new MouseEventHandler(CharacterBox_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.pictureFace)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
