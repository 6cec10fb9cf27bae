using System;
using System.Collections.Generic;

namespace Squad_Manager
{
    /// <summary>
    /// visual element representing a character inside a layout
    /// </summary>
    public partial class CharacterBox : System.Windows.Forms.UserControl
    {


        private System.Windows.Forms.PictureBox pictureFace;
        private System.Windows.Forms.Label labelName;

        private System.Windows.Forms.Label labelINItext;
        private System.Windows.Forms.Label labelDurchText;
        private System.Windows.Forms.ProgressBar progressDamage;
        private System.Windows.Forms.Label labelINI;
        private System.Windows.Forms.Label labelDurch;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem schadenErleidenToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem charbogenToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem speichernToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem schadensmonitorAnzeigenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem angreifenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem charnameHereToolStripMenuItem;

        private CharManager m_char;
        private System.Windows.Forms.ToolTip toolTip;
        private bool m_isSelected;
        private System.Windows.Forms.ToolStripMenuItem entfernenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem probeAblegenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toBeImplementedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem markerSetzenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem panzerungÄndernToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator probeSubSep;
        private System.Windows.Forms.ToolStripMenuItem probeSubMenschenkenntnis;
        private System.Windows.Forms.ToolStripMenuItem edgepunktAusgebenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem probeSubErinnerung;
        private System.Windows.Forms.ToolStripMenuItem probeSubHeben;
        private System.Windows.Forms.ToolStripMenuItem probeSubSelbstbeherrschung;
        private String m_toolTipText;
        private ValueType m_dragStartPoint;

        /// <summary>
        /// release all ressources held by this control
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }// if
                }
                finally
                {
                    base.Dispose(disposing);
                } // finally
            }
            else
            {
                base.Dispose(disposing);
            }
        } // Dispose




        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof( CharacterBox) );
            this.pictureFace = new System.Windows.Forms.PictureBox();
            this.labelName = new System.Windows.Forms.Label();
            this.labelINItext = new System.Windows.Forms.Label();
            this.labelDurchText = new System.Windows.Forms.Label();
            this.progressDamage = new System.Windows.Forms.ProgressBar();
            this.labelINI = new System.Windows.Forms.Label();
            this.labelDurch = new System.Windows.Forms.Label();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip( this.components);
            this.probeAblegenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toBeImplementedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.probeSubSep = new System.Windows.Forms.ToolStripSeparator();
            this.probeSubErinnerung = new System.Windows.Forms.ToolStripMenuItem();
            this.probeSubHeben = new System.Windows.Forms.ToolStripMenuItem();
            this.probeSubMenschenkenntnis = new System.Windows.Forms.ToolStripMenuItem();
            this.probeSubSelbstbeherrschung = new System.Windows.Forms.ToolStripMenuItem();
            this.angreifenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.charnameHereToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.schadenErleidenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panzerungÄndernToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.edgepunktAusgebenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.schadensmonitorAnzeigenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.charbogenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.markerSetzenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.speichernToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.entfernenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip( this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureFace)).BeginInit();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureFace
            // 
            this.pictureFace.BackColor = System.Drawing.Color.Transparent;
            this.pictureFace.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureFace.BackgroundImage")));
            this.pictureFace.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pictureFace.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureFace.Location = new System.Drawing.Point(3,3);
            this.pictureFace.Name = "pictureFace";
            this.pictureFace.Size = new System.Drawing.Size(64, 64);
            this.pictureFace.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureFace.TabIndex = 0;
            this.pictureFace.TabStop = false;
            this.pictureFace.DoubleClick += new System.EventHandler(this.CharacterBox_DoubleClick);
            this.pictureFace.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureFace_MouseMove);
            this.pictureFace.MouseDown += new System.Windows.Forms.MouseEventHandler(this.selectionClick);
            this.pictureFace.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureFace_MouseUp);
            // 
            // labelName
            // 
            this.labelName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelName.AutoEllipsis = true;
            this.labelName.BackColor = System.Drawing.Color.Transparent;
            this.labelName.Font = new System.Drawing.Font("Arial Black", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelName.Location = new System.Drawing.Point(73, 3);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(108, 18);
            this.labelName.TabIndex = 1;
            this.labelName.Text = "Character Name";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.labelName.MouseDown += new System.Windows.Forms.MouseEventHandler( this.selectionClick);
            // 
            // labelINItext
            // 
            this.labelINItext.BackColor = System.Drawing.Color.Transparent;
            this.labelINItext.Location = new System.Drawing.Point(73, 27);
            this.labelINItext.Name = "labelINItext";
            this.labelINItext.Size = new System.Drawing.Size(24, 13);
            this.labelINItext.TabIndex = 2;
            this.labelINItext.Text = "INI:";
            this.labelINItext.MouseDown += new System.Windows.Forms.MouseEventHandler(this.selectionClick);
            // 
            // labelDurchText
            // 
            this.labelDurchText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDurchText.BackColor = System.Drawing.Color.Transparent;
            this.labelDurchText.Location = new System.Drawing.Point(124, 27);
            this.labelDurchText.Name = "labelDurchText";
            this.labelDurchText.Size = new System.Drawing.Size(39, 13);
            this.labelDurchText.TabIndex = 3;
            this.labelDurchText.Text = "Durch:";
            this.labelDurchText.MouseDown += new System.Windows.Forms.MouseEventHandler(this.selectionClick);
            // 
            // progressDamage
            // 
            this.progressDamage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressDamage.Location = new System.Drawing.Point(73, 48);
            this.progressDamage.Name = "progressDamage";
            this.progressDamage.Size = new System.Drawing.Size(108, 19);
            this.progressDamage.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressDamage.TabIndex = 4;
            this.progressDamage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.selectionClick);
            // 
            // labelINI
            // 
            this.labelINI.BackColor = System.Drawing.Color.Transparent;
            this.labelINI.Location = new System.Drawing.Point(94, 27);
            this.labelINI.Name = "labelINI";
            this.labelINI.Size = new System.Drawing.Size(24, 13);
            this.labelINI.TabIndex = 5;
            this.labelINI.Text = "##";
            this.labelINI.MouseDown += new System.Windows.Forms.MouseEventHandler(this.selectionClick);
            // 
            // labelDurch
            // 
            this.labelDurch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDurch.BackColor = System.Drawing.Color.Transparent;
            this.labelDurch.Location = new System.Drawing.Point(160, 27);
            this.labelDurch.Name = "labelDurch";
            this.labelDurch.Size = new System.Drawing.Size(18, 13);
            this.labelDurch.TabIndex = 6;
            this.labelDurch.Text = "#";
            this.labelDurch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.selectionClick);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.probeAblegenToolStripMenuItem,
            this.angreifenToolStripMenuItem,
            this.schadenErleidenToolStripMenuItem,
            this.panzerungÄndernToolStripMenuItem,
            this.edgepunktAusgebenToolStripMenuItem,
            this.toolStripMenuItem1,
            this.schadensmonitorAnzeigenToolStripMenuItem,
            this.charbogenToolStripMenuItem,
            this.toolStripMenuItem2,
            this.markerSetzenToolStripMenuItem,
            this.speichernToolStripMenuItem,
            this.entfernenToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(227, 258);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            // 
            // probeAblegenToolStripMenuItem
            // 
            this.probeAblegenToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toBeImplementedToolStripMenuItem,
            this.probeSubSep,
            this.probeSubErinnerung,
            this.probeSubHeben,
            this.probeSubMenschenkenntnis,
            this.probeSubSelbstbeherrschung});
            this.probeAblegenToolStripMenuItem.Name = "probeAblegenToolStripMenuItem";
            this.probeAblegenToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.probeAblegenToolStripMenuItem.Text = "&Probe ablegen";
            this.probeAblegenToolStripMenuItem.DropDownOpening += new System.EventHandler(this.probeAblegenToolStripMenuItem_DropDownOpening);
            // 
            // toBeImplementedToolStripMenuItem
            // 
            this.toBeImplementedToolStripMenuItem.Enabled = false;
            this.toBeImplementedToolStripMenuItem.Name = "toBeImplementedToolStripMenuItem";
            this.toBeImplementedToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.toBeImplementedToolStripMenuItem.Text = "to be implemented...";
            // 
            // probeSubSep
            // 
            this.probeSubSep.Name = "probeSubSep";
            this.probeSubSep.Size = new System.Drawing.Size(181, 6);
            // 
            // probeSubErinnerung
            // 
            this.probeSubErinnerung.Name = "probeSubErinnerung";
            this.probeSubErinnerung.Size = new System.Drawing.Size(184, 22);
            this.probeSubErinnerung.Text = "&Erinnerung";
            this.probeSubErinnerung.Click += new System.EventHandler(this.probeSubErinnerung_Click);
            // 
            // probeSubHeben
            // 
            this.probeSubHeben.Name = "probeSubHeben";
            this.probeSubHeben.Size = new System.Drawing.Size(184, 22);
            this.probeSubHeben.Text = "&Heben und Tragen";
            this.probeSubHeben.Click += new System.EventHandler(this.probeSubHeben_Click);
            // 
            // probeSubMenschenkenntnis
            // 
            this.probeSubMenschenkenntnis.Name = "probeSubMenschenkenntnis";
            this.probeSubMenschenkenntnis.Size = new System.Drawing.Size(184, 22);
            this.probeSubMenschenkenntnis.Text = "&Menschenkenntnis";
            this.probeSubMenschenkenntnis.Click += new System.EventHandler( this.probeSubMenschenkenntnis_Click);
            // 
            // probeSubSelbstbeherrschung
            // 
            this.probeSubSelbstbeherrschung.Name = "probeSubSelbstbeherrschung";
            this.probeSubSelbstbeherrschung.Size = new System.Drawing.Size(184, 22);
            this.probeSubSelbstbeherrschung.Text = "&Selbstbeherrschung";
            this.probeSubSelbstbeherrschung.Click += new System.EventHandler( this.probeSubSelbstbeherrschung_Click);
            // 
            // angreifenToolStripMenuItem
            // 
            this.angreifenToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.charnameHereToolStripMenuItem});
            this.angreifenToolStripMenuItem.Name = "angreifenToolStripMenuItem";
            this.angreifenToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.angreifenToolStripMenuItem.Text = "&Angreifen";
            // 
            // charnameHereToolStripMenuItem
            // 
            this.charnameHereToolStripMenuItem.Name = "charnameHereToolStripMenuItem";
            this.charnameHereToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.charnameHereToolStripMenuItem.Text = "Charname here...";
            // 
            // schadenErleidenToolStripMenuItem
            // 
            this.schadenErleidenToolStripMenuItem.Name = "schadenErleidenToolStripMenuItem";
            this.schadenErleidenToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.schadenErleidenToolStripMenuItem.Text = "&Schaden erleiden...";
            this.schadenErleidenToolStripMenuItem.Click += new System.EventHandler(this.schadenErleidenToolStripMenuItem_Click);
            // 
            // panzerungÄndernToolStripMenuItem
            // 
            this.panzerungÄndernToolStripMenuItem.Name = "panzerungÄndernToolStripMenuItem";
            this.panzerungÄndernToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.panzerungÄndernToolStripMenuItem.Text = "Pan&zerung ändern...";
            this.panzerungÄndernToolStripMenuItem.Click += new System.EventHandler(this.panzerungÄndernToolStripMenuItem_Click);
            // 
            // edgepunktAusgebenToolStripMenuItem
            // 
            this.edgepunktAusgebenToolStripMenuItem.Name = "edgepunktAusgebenToolStripMenuItem";
            this.edgepunktAusgebenToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.edgepunktAusgebenToolStripMenuItem.Text = "E&dgepunkt ausgeben";
            this.edgepunktAusgebenToolStripMenuItem.Click += new System.EventHandler( this.edgepunktAusgebenToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(223, 6);
            // 
            // schadensmonitorAnzeigenToolStripMenuItem
            // 
            this.schadensmonitorAnzeigenToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("schadensmonitorAnzeigenToolStripMenuItem.Image")));
            this.schadensmonitorAnzeigenToolStripMenuItem.Name = "schadensmonitorAnzeigenToolStripMenuItem";
            this.schadensmonitorAnzeigenToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.schadensmonitorAnzeigenToolStripMenuItem.Text = "Schadens&monitor anzeigen...";
            this.schadensmonitorAnzeigenToolStripMenuItem.Click += new System.EventHandler(this.schadensmonitorAnzeigenToolStripMenuItem_Click);
            // 
            // charbogenToolStripMenuItem
            // 
            this.charbogenToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("charbogenToolStripMenuItem.Image")));
            this.charbogenToolStripMenuItem.Name = "charbogenToolStripMenuItem";
            this.charbogenToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.charbogenToolStripMenuItem.Text = "&Charakterbogen...";
            this.charbogenToolStripMenuItem.Click += new System.EventHandler(this.charbogenToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(223, 6);
            // 
            // markerSetzenToolStripMenuItem
            // 
            this.markerSetzenToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("markerSetzenToolStripMenuItem.Image")));
            this.markerSetzenToolStripMenuItem.Name = "markerSetzenToolStripMenuItem";
            this.markerSetzenToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.markerSetzenToolStripMenuItem.Text = "Ma&rker setzen...";
            this.markerSetzenToolStripMenuItem.Click += new System.EventHandler(this.markerSetzenToolStripMenuItem_Click);
            // 
            // speichernToolStripMenuItem
            // 
            this.speichernToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("speichernToolStripMenuItem.Image")));
            this.speichernToolStripMenuItem.Name = "speichernToolStripMenuItem";
            this.speichernToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.speichernToolStripMenuItem.Text = "E&xportieren...";
            this.speichernToolStripMenuItem.Click += new System.EventHandler(this.speichernToolStripMenuItem_Click);
            // 
            // entfernenToolStripMenuItem
            // 
            this.entfernenToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("entfernenToolStripMenuItem.Image")));
            this.entfernenToolStripMenuItem.Name = "entfernenToolStripMenuItem";
            this.entfernenToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.entfernenToolStripMenuItem.Text = "&Entfernen";
            this.entfernenToolStripMenuItem.Click += new System.EventHandler(this.entfernenToolStripMenuItem_Click);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 15000;
            this.toolTip.BackColor = System.Drawing.Color.LightGray;
            this.toolTip.ForeColor = System.Drawing.Color.DarkGreen;
            this.toolTip.InitialDelay = 0;
            this.toolTip.ReshowDelay = 0;
            // 
            // CharacterBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ContextMenuStrip = this.contextMenu;
            this.Controls.Add(this.labelDurch);
            this.Controls.Add(this.labelINI);
            this.Controls.Add(this.progressDamage);
            this.Controls.Add(this.labelDurchText);
            this.Controls.Add(this.labelINItext);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.pictureFace);
            this.ForeColor = System.Drawing.Color.Lime;
            this.MaximumSize = new System.Drawing.Size( 184, 0);
            this.MinimumSize = new System.Drawing.Size(184, 70);
            this.Name = "CharacterBox";
            this.Size = new System.Drawing.Size(184, 70);
            this.DoubleClick += new System.EventHandler(this.CharacterBox_DoubleClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CharacterBox_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CharacterBox_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CharacterBox_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.pictureFace)).EndInit();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        } // InitializeComponent
    }
}
