namespace Squad_Manager.UI {
    partial class OptionDialog {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionDialog));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.checkHouseRules = new System.Windows.Forms.CheckedListBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkUpdateVisibilityOnPortalChange = new System.Windows.Forms.CheckBox();
            this.chkPreferImperialUnits = new System.Windows.Forms.CheckBox();
            this.chkDisplayAlternativeInfoOnCharBox = new System.Windows.Forms.CheckBox();
            this.chkSaveBlueprintMetadata = new System.Windows.Forms.CheckBox();
            this.chkPreferBase64ImagesForChars = new System.Windows.Forms.CheckBox();
            this.chkAutohideSoundPanel = new System.Windows.Forms.CheckBox();
            this.chkShowVisibleFrame = new System.Windows.Forms.CheckBox();
            this.chkAutoshowPWindow = new System.Windows.Forms.CheckBox();
            this.dialogFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnDirSounds = new System.Windows.Forms.Button();
            this.textDirSounds = new System.Windows.Forms.TextBox();
            this.btnDirBlueprints = new System.Windows.Forms.Button();
            this.textDirBlueprints = new System.Windows.Forms.TextBox();
            this.btnDirCharImages = new System.Windows.Forms.Button();
            this.textDirCharImages = new System.Windows.Forms.TextBox();
            this.btnDirCharFiles = new System.Windows.Forms.Button();
            this.textDirCharFiles = new System.Windows.Forms.TextBox();
            this.lblDirSounds = new System.Windows.Forms.Label();
            this.lblDirBlueprints = new System.Windows.Forms.Label();
            this.lblDirCharImages = new System.Windows.Forms.Label();
            this.lblDirCharFiles = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.tabPageRules = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.checkRulebooks = new System.Windows.Forms.CheckedListBox();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupMarkerTemplates = new System.Windows.Forms.GroupBox();
            this.flowMarkerTemplates = new System.Windows.Forms.FlowLayoutPanel();
            this.chkUseMarkerTemplates = new System.Windows.Forms.CheckBox();
            this.chkScaleMarker = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageRules.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupMarkerTemplates.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ForeColor = System.Drawing.Color.Black;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnOK.ForeColor = System.Drawing.Color.Black;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // checkHouseRules
            // 
            resources.ApplyResources(this.checkHouseRules, "checkHouseRules");
            this.checkHouseRules.BackColor = System.Drawing.Color.Black;
            this.checkHouseRules.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.checkHouseRules.ForeColor = System.Drawing.Color.Lime;
            this.checkHouseRules.FormattingEnabled = true;
            this.checkHouseRules.Name = "checkHouseRules";
            this.checkHouseRules.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkHouseRules_ItemCheck);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.chkUpdateVisibilityOnPortalChange);
            this.groupBox1.Controls.Add(this.chkPreferImperialUnits);
            this.groupBox1.Controls.Add(this.chkDisplayAlternativeInfoOnCharBox);
            this.groupBox1.Controls.Add(this.chkSaveBlueprintMetadata);
            this.groupBox1.Controls.Add(this.chkPreferBase64ImagesForChars);
            this.groupBox1.Controls.Add(this.chkAutohideSoundPanel);
            this.groupBox1.Controls.Add(this.chkShowVisibleFrame);
            this.groupBox1.Controls.Add(this.chkAutoshowPWindow);
            this.groupBox1.ForeColor = System.Drawing.Color.Lime;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // chkUpdateVisibilityOnPortalChange
            // 
            resources.ApplyResources(this.chkUpdateVisibilityOnPortalChange, "chkUpdateVisibilityOnPortalChange");
            this.chkUpdateVisibilityOnPortalChange.Name = "chkUpdateVisibilityOnPortalChange";
            this.chkUpdateVisibilityOnPortalChange.UseVisualStyleBackColor = true;
            // 
            // chkPreferImperialUnits
            // 
            resources.ApplyResources(this.chkPreferImperialUnits, "chkPreferImperialUnits");
            this.chkPreferImperialUnits.Name = "chkPreferImperialUnits";
            this.chkPreferImperialUnits.UseVisualStyleBackColor = true;
            // 
            // chkDisplayAlternativeInfoOnCharBox
            // 
            resources.ApplyResources(this.chkDisplayAlternativeInfoOnCharBox, "chkDisplayAlternativeInfoOnCharBox");
            this.chkDisplayAlternativeInfoOnCharBox.Name = "chkDisplayAlternativeInfoOnCharBox";
            this.chkDisplayAlternativeInfoOnCharBox.UseVisualStyleBackColor = true;
            // 
            // chkSaveBlueprintMetadata
            // 
            resources.ApplyResources(this.chkSaveBlueprintMetadata, "chkSaveBlueprintMetadata");
            this.chkSaveBlueprintMetadata.Name = "chkSaveBlueprintMetadata";
            this.chkSaveBlueprintMetadata.UseVisualStyleBackColor = true;
            // 
            // chkPreferBase64ImagesForChars
            // 
            resources.ApplyResources(this.chkPreferBase64ImagesForChars, "chkPreferBase64ImagesForChars");
            this.chkPreferBase64ImagesForChars.Name = "chkPreferBase64ImagesForChars";
            this.chkPreferBase64ImagesForChars.UseVisualStyleBackColor = true;
            // 
            // chkAutohideSoundPanel
            // 
            resources.ApplyResources(this.chkAutohideSoundPanel, "chkAutohideSoundPanel");
            this.chkAutohideSoundPanel.Name = "chkAutohideSoundPanel";
            this.chkAutohideSoundPanel.UseVisualStyleBackColor = true;
            // 
            // chkShowVisibleFrame
            // 
            resources.ApplyResources(this.chkShowVisibleFrame, "chkShowVisibleFrame");
            this.chkShowVisibleFrame.Name = "chkShowVisibleFrame";
            this.chkShowVisibleFrame.UseVisualStyleBackColor = true;
            // 
            // chkAutoshowPWindow
            // 
            resources.ApplyResources(this.chkAutoshowPWindow, "chkAutoshowPWindow");
            this.chkAutoshowPWindow.Name = "chkAutoshowPWindow";
            this.chkAutoshowPWindow.UseVisualStyleBackColor = true;
            // 
            // dialogFolder
            // 
            resources.ApplyResources(this.dialogFolder, "dialogFolder");
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackColor = System.Drawing.Color.Transparent;
            this.groupBox2.Controls.Add(this.btnDirSounds);
            this.groupBox2.Controls.Add(this.textDirSounds);
            this.groupBox2.Controls.Add(this.btnDirBlueprints);
            this.groupBox2.Controls.Add(this.textDirBlueprints);
            this.groupBox2.Controls.Add(this.btnDirCharImages);
            this.groupBox2.Controls.Add(this.textDirCharImages);
            this.groupBox2.Controls.Add(this.btnDirCharFiles);
            this.groupBox2.Controls.Add(this.textDirCharFiles);
            this.groupBox2.Controls.Add(this.lblDirSounds);
            this.groupBox2.Controls.Add(this.lblDirBlueprints);
            this.groupBox2.Controls.Add(this.lblDirCharImages);
            this.groupBox2.Controls.Add(this.lblDirCharFiles);
            this.groupBox2.ForeColor = System.Drawing.Color.Lime;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // btnDirSounds
            // 
            resources.ApplyResources(this.btnDirSounds, "btnDirSounds");
            this.btnDirSounds.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnDirSounds.ForeColor = System.Drawing.Color.Black;
            this.btnDirSounds.Name = "btnDirSounds";
            this.btnDirSounds.UseVisualStyleBackColor = false;
            this.btnDirSounds.Click += new System.EventHandler(this.btnDirSounds_Click);
            // 
            // textDirSounds
            // 
            resources.ApplyResources(this.textDirSounds, "textDirSounds");
            this.textDirSounds.Name = "textDirSounds";
            // 
            // btnDirBlueprints
            // 
            resources.ApplyResources(this.btnDirBlueprints, "btnDirBlueprints");
            this.btnDirBlueprints.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnDirBlueprints.ForeColor = System.Drawing.Color.Black;
            this.btnDirBlueprints.Name = "btnDirBlueprints";
            this.btnDirBlueprints.UseVisualStyleBackColor = false;
            this.btnDirBlueprints.Click += new System.EventHandler(this.btnDirBlueprints_Click);
            // 
            // textDirBlueprints
            // 
            resources.ApplyResources(this.textDirBlueprints, "textDirBlueprints");
            this.textDirBlueprints.Name = "textDirBlueprints";
            // 
            // btnDirCharImages
            // 
            resources.ApplyResources(this.btnDirCharImages, "btnDirCharImages");
            this.btnDirCharImages.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnDirCharImages.ForeColor = System.Drawing.Color.Black;
            this.btnDirCharImages.Name = "btnDirCharImages";
            this.btnDirCharImages.UseVisualStyleBackColor = false;
            this.btnDirCharImages.Click += new System.EventHandler(this.btnDirCharImages_Click);
            // 
            // textDirCharImages
            // 
            resources.ApplyResources(this.textDirCharImages, "textDirCharImages");
            this.textDirCharImages.Name = "textDirCharImages";
            // 
            // btnDirCharFiles
            // 
            resources.ApplyResources(this.btnDirCharFiles, "btnDirCharFiles");
            this.btnDirCharFiles.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnDirCharFiles.ForeColor = System.Drawing.Color.Black;
            this.btnDirCharFiles.Name = "btnDirCharFiles";
            this.btnDirCharFiles.UseVisualStyleBackColor = false;
            this.btnDirCharFiles.Click += new System.EventHandler(this.btnDirCharFiles_Click);
            // 
            // textDirCharFiles
            // 
            resources.ApplyResources(this.textDirCharFiles, "textDirCharFiles");
            this.textDirCharFiles.Name = "textDirCharFiles";
            // 
            // lblDirSounds
            // 
            resources.ApplyResources(this.lblDirSounds, "lblDirSounds");
            this.lblDirSounds.Name = "lblDirSounds";
            // 
            // lblDirBlueprints
            // 
            resources.ApplyResources(this.lblDirBlueprints, "lblDirBlueprints");
            this.lblDirBlueprints.Name = "lblDirBlueprints";
            // 
            // lblDirCharImages
            // 
            resources.ApplyResources(this.lblDirCharImages, "lblDirCharImages");
            this.lblDirCharImages.Name = "lblDirCharImages";
            // 
            // lblDirCharFiles
            // 
            resources.ApplyResources(this.lblDirCharFiles, "lblDirCharFiles");
            this.lblDirCharFiles.Name = "lblDirCharFiles";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.BackColor = System.Drawing.Color.Transparent;
            this.groupBox3.Controls.Add(this.checkHouseRules);
            this.groupBox3.ForeColor = System.Drawing.Color.Lime;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPageGeneral);
            this.tabControl1.Controls.Add(this.tabPageRules);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPageGeneral
            // 
            resources.ApplyResources(this.tabPageGeneral, "tabPageGeneral");
            this.tabPageGeneral.BackColor = System.Drawing.Color.Black;
            this.tabPageGeneral.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.tabPageGeneral.Controls.Add(this.groupBox1);
            this.tabPageGeneral.Controls.Add(this.groupBox2);
            this.tabPageGeneral.Name = "tabPageGeneral";
            // 
            // tabPageRules
            // 
            resources.ApplyResources(this.tabPageRules, "tabPageRules");
            this.tabPageRules.BackColor = System.Drawing.Color.Black;
            this.tabPageRules.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.tabPageRules.Controls.Add(this.groupBox4);
            this.tabPageRules.Controls.Add(this.groupBox3);
            this.tabPageRules.Name = "tabPageRules";
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.BackColor = System.Drawing.Color.Transparent;
            this.groupBox4.Controls.Add(this.checkRulebooks);
            this.groupBox4.ForeColor = System.Drawing.Color.Lime;
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // checkRulebooks
            // 
            resources.ApplyResources(this.checkRulebooks, "checkRulebooks");
            this.checkRulebooks.BackColor = System.Drawing.Color.Black;
            this.checkRulebooks.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.checkRulebooks.ForeColor = System.Drawing.Color.Lime;
            this.checkRulebooks.FormattingEnabled = true;
            this.checkRulebooks.MultiColumn = true;
            this.checkRulebooks.Name = "checkRulebooks";
            this.checkRulebooks.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkRulebooks_ItemCheck);
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.BackColor = System.Drawing.Color.Black;
            this.tabPage1.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.tabPage1.Controls.Add(this.groupMarkerTemplates);
            this.tabPage1.Controls.Add(this.chkScaleMarker);
            this.tabPage1.Name = "tabPage1";
            // 
            // groupMarkerTemplates
            // 
            resources.ApplyResources(this.groupMarkerTemplates, "groupMarkerTemplates");
            this.groupMarkerTemplates.BackColor = System.Drawing.Color.Transparent;
            this.groupMarkerTemplates.Controls.Add(this.flowMarkerTemplates);
            this.groupMarkerTemplates.Controls.Add(this.chkUseMarkerTemplates);
            this.groupMarkerTemplates.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupMarkerTemplates.Name = "groupMarkerTemplates";
            this.groupMarkerTemplates.TabStop = false;
            // 
            // flowMarkerTemplates
            // 
            resources.ApplyResources(this.flowMarkerTemplates, "flowMarkerTemplates");
            this.flowMarkerTemplates.Name = "flowMarkerTemplates";
            // 
            // chkUseMarkerTemplates
            // 
            resources.ApplyResources(this.chkUseMarkerTemplates, "chkUseMarkerTemplates");
            this.chkUseMarkerTemplates.BackColor = System.Drawing.Color.Black;
            this.chkUseMarkerTemplates.BackgroundImage = global::Squad_Manager.Properties.Resources.bg_blurred;
            this.chkUseMarkerTemplates.Name = "chkUseMarkerTemplates";
            this.chkUseMarkerTemplates.UseVisualStyleBackColor = false;
            this.chkUseMarkerTemplates.CheckedChanged += new System.EventHandler(this.chkUseMarkerTemplates_CheckedChanged);
            // 
            // chkScaleMarker
            // 
            resources.ApplyResources(this.chkScaleMarker, "chkScaleMarker");
            this.chkScaleMarker.BackColor = System.Drawing.Color.Transparent;
            this.chkScaleMarker.Name = "chkScaleMarker";
            this.chkScaleMarker.UseVisualStyleBackColor = false;
            // 
            // OptionDialog
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.ForeColor = System.Drawing.Color.Lime;
            this.Name = "OptionDialog";
            this.Activated += new System.EventHandler(this.OptionDialog_Activated);
            this.Deactivate += new System.EventHandler(this.OptionDialog_Deactivate);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageRules.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupMarkerTemplates.ResumeLayout(false);
            this.groupMarkerTemplates.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.CheckedListBox checkHouseRules;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox chkAutohideSoundPanel;
        private System.Windows.Forms.CheckBox chkShowVisibleFrame;
        private System.Windows.Forms.CheckBox chkAutoshowPWindow;
        private System.Windows.Forms.FolderBrowserDialog dialogFolder;
        private System.Windows.Forms.Label lblDirCharFiles;
        private System.Windows.Forms.TextBox textDirCharFiles;
        private System.Windows.Forms.Button btnDirCharFiles;
        private System.Windows.Forms.Label lblDirCharImages;
        private System.Windows.Forms.TextBox textDirCharImages;
        private System.Windows.Forms.Button btnDirCharImages;
        private System.Windows.Forms.Label lblDirBlueprints;
        private System.Windows.Forms.TextBox textDirBlueprints;
        private System.Windows.Forms.Button btnDirBlueprints;
        private System.Windows.Forms.Label lblDirSounds;
        private System.Windows.Forms.TextBox textDirSounds;
        private System.Windows.Forms.Button btnDirSounds;
        private System.Windows.Forms.CheckBox chkPreferBase64ImagesForChars;
        private System.Windows.Forms.CheckBox chkSaveBlueprintMetadata;
        private System.Windows.Forms.CheckBox chkDisplayAlternativeInfoOnCharBox;
        private System.Windows.Forms.CheckBox chkPreferImperialUnits;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private System.Windows.Forms.TabPage tabPageRules;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckedListBox checkRulebooks;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupMarkerTemplates;
        private System.Windows.Forms.CheckBox chkUseMarkerTemplates;
        private System.Windows.Forms.CheckBox chkScaleMarker;
        private System.Windows.Forms.FlowLayoutPanel flowMarkerTemplates;
        private System.Windows.Forms.CheckBox chkUpdateVisibilityOnPortalChange;
    }
}
