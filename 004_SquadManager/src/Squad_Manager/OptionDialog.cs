/*
 * A modal options form that loads the current values from the static Options settings and from
 * HouseRules into its controls, lets the user edit them, and writes them back when OK is pressed.
 * Of the methods shown, only storeChanges writes settings back, so Cancel or closing the window
 * discards any edits. All four directory rows share one FolderBrowserDialog and set its prompt
 * before each use. While the form is active, it asks the main form instance to block text input,
 * and it lifts that block when the form is deactivated.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
namespace Squad_Manager
{
    public class OptionDialog : Form
    {
        private Button btnCancel;
        private Button btnOK;
        private CheckedListBox checkHouseRules;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private CheckBox chkAutohideSoundPanel;
        private CheckBox chkShowVisibleFrame;
        private CheckBox chkAutoshowPWindow;
        /// <summary>
        /// This one dialog is reused by all four browse buttons, and each handler sets its
        /// Description first so the prompt matches the row being edited.
        /// </summary>
        private FolderBrowserDialog dialogFolder;
        private Label lblDirCharFiles;
        private TextBox textDirCharFiles;
        private Button btnDirCharFiles;
        private Label lblDirCharImages;
        private TextBox textDirCharImages;
        private Button btnDirCharImages;
        private Label lblDirBlueprints;
        private TextBox textDirBlueprints;
        private Button btnDirBlueprints;
        private Label lblDirSounds;
        private TextBox textDirSounds;
        private Button btnDirSounds;
        private CheckBox chkPreferBase64ImagesForChars;
        private CheckBox chkSaveBlueprintMetadata;
        private IContainer components;

        public OptionDialog()
        {
            // If building the controls or loading the values throws, the partly built form is
            // disposed before the exception is rethrown, so the controls already created are
            // released.
            try
            {
                InitializeComponent();
                this.init();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        private void init()
        {
            // Each branch only sets a box to checked, which has the same effect as a direct
            // assignment because the designer leaves every box unchecked.
            if (Options.AutoShowPWindow)
                this.chkAutoshowPWindow.Checked = true;
            if (Options.AutoHideSoundPanel)
                this.chkAutohideSoundPanel.Checked = true;
            if (Options.ShowPWindowBorders)
                this.chkShowVisibleFrame.Checked = true;
            if (Options.PreferBase64ImagesForChars)
                this.chkPreferBase64ImagesForChars.Checked = true;
            if (Options.SaveMetaInformationForBlueprints)
                this.chkSaveBlueprintMetadata.Checked = true;

            this.textDirCharFiles.Text = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS);
            this.textDirCharImages.Text = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTER_IMAGES);
            this.textDirBlueprints.Text = Options.getDefaultDirectory(Options.DefaultDirectory.BLUEPRINTS);
            this.textDirSounds.Text = Options.getDefaultDirectory(Options.DefaultDirectory.SOUNDS);

            // The list holds the Rule objects themselves and not their text, which lets
            // storeChanges cast Items back to Rule. Every Rules value except NONE gets one fresh
            // entry, checked according to its IsActive.
            this.checkHouseRules.Items.Clear();
            foreach (HouseRules.Rules id in Enum.GetValues(typeof(HouseRules.Rules)))
            {
                if (id == HouseRules.Rules.NONE)
                    continue;
                HouseRules.Rule rule = new HouseRules.Rule(id);
                this.checkHouseRules.Items.Add(rule, rule.IsActive);
            }
        }
        private void storeChanges()
        {
            Options.AutoShowPWindow = this.chkAutoshowPWindow.Checked;
            Options.AutoHideSoundPanel = this.chkAutohideSoundPanel.Checked;
            Options.ShowPWindowBorders = this.chkShowVisibleFrame.Checked;
            Options.PreferBase64ImagesForChars = this.chkPreferBase64ImagesForChars.Checked;
            Options.SaveMetaInformationForBlueprints = this.chkSaveBlueprintMetadata.Checked;

            // Rule states are written back by index, so this relies on the list contents and order
            // staying as init created them.
            for (int i = 0; i < this.checkHouseRules.Items.Count; i++)
            {
                HouseRules.Rule rule = (HouseRules.Rule)this.checkHouseRules.Items[i];
                rule.IsActive = this.checkHouseRules.GetItemChecked(i);
            }
 
            // A path is applied only if the folder exists. A mistyped path or an empty box
            // silently keeps the previous default for that category.
            if (Directory.Exists(this.textDirCharFiles.Text))
                Options.changeDefaultDirectory(Options.DefaultDirectory.CHARACTERS, this.textDirCharFiles.Text);
            if (Directory.Exists(this.textDirCharImages.Text))
                Options.changeDefaultDirectory(Options.DefaultDirectory.CHARACTER_IMAGES, this.textDirCharImages.Text);
            if (Directory.Exists(this.textDirBlueprints.Text))
                Options.changeDefaultDirectory(Options.DefaultDirectory.BLUEPRINTS, this.textDirBlueprints.Text);
            if (Directory.Exists(this.textDirSounds.Text))
                Options.changeDefaultDirectory(Options.DefaultDirectory.SOUNDS, this.textDirSounds.Text);
        }

        private void checkHouseRules_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            HouseRules.Rule r = null;
            r = (HouseRules.Rule)this.checkHouseRules.Items[e.Index];
        }
        /// <summary>
        /// Settings are stored before the dialog closes, so they are already in place when the
        /// caller's ShowDialog returns OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.storeChanges();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        /// <summary>
        /// Nothing is stored here. The designer also sets this button's DialogResult and makes it
        /// the form's CancelButton, so pressing Esc has the same effect.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        /// <summary>
        /// If the folder dialog is cancelled, the text box keeps its old value. The label text
        /// becomes the dialog's prompt.
        /// </summary>
        private void btnDirCharFiles_Click(object sender, EventArgs e)
        {
            this.dialogFolder.Description = this.lblDirCharFiles.Text;
            if (this.dialogFolder.ShowDialog() == DialogResult.OK)
                this.textDirCharFiles.Text = this.dialogFolder.SelectedPath;
        }
        private void btnDirCharImages_Click(object sender, EventArgs e)
        {
            this.dialogFolder.Description = this.lblDirCharImages.Text;
            if (this.dialogFolder.ShowDialog() == DialogResult.OK)
                this.textDirCharImages.Text = this.dialogFolder.SelectedPath;
        }

        private void btnDirBlueprints_Click(object sender, EventArgs e)
        {
            this.dialogFolder.Description = this.lblDirBlueprints.Text;
            if (this.dialogFolder.ShowDialog() == DialogResult.OK)
                this.textDirBlueprints.Text = this.dialogFolder.SelectedPath;
        }

        private void btnDirSounds_Click(object sender, EventArgs e)
        {
            this.dialogFolder.Description = this.lblDirSounds.Text;
            if (this.dialogFolder.ShowDialog() == DialogResult.OK)
                this.textDirSounds.Text = this.dialogFolder.SelectedPath;
        }
        /// <summary>
        /// Paired with the Deactivate handler below, so the main form's text input stays blocked
        /// only while this dialog has focus.
        /// </summary>
        private void OptionDialog_Activated(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(true);
        }
        private void OptionDialog_Deactivate(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(false);
        }
        /// <summary>
        /// The designer components are disposed first, and the finally block makes sure the base
        /// form is disposed even if that step throws. The finalizer path disposes only through the
        /// base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                        this.components.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #region Vom Designer generierte Methoden
        /// <summary>
        /// This is designer-generated layout. The background image and icon come from the form's
        /// resources, OK and Cancel are wired as the accept and cancel buttons, and the Activated
        /// and Deactivate handlers are attached at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionDialog));
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.checkHouseRules = new CheckedListBox();
            this.groupBox1 = new GroupBox();
            this.chkSaveBlueprintMetadata = new CheckBox();
            this.chkPreferBase64ImagesForChars = new CheckBox();
            this.chkAutohideSoundPanel = new CheckBox();
            this.chkShowVisibleFrame = new CheckBox();
            this.chkAutoshowPWindow = new CheckBox();
            this.dialogFolder = new FolderBrowserDialog();
            this.groupBox2 = new GroupBox();
            this.btnDirSounds = new Button();
            this.textDirSounds = new TextBox();
            this.btnDirBlueprints = new Button();
            this.textDirBlueprints = new TextBox();
            this.btnDirCharImages = new Button();
            this.textDirCharImages = new TextBox();
            this.btnDirCharFiles = new Button();
            this.textDirCharFiles = new TextBox();
            this.lblDirSounds = new Label();
            this.lblDirBlueprints = new Label();
            this.lblDirCharImages = new Label();
            this.lblDirCharFiles = new Label();
            this.groupBox3 = new GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            /*
             * btnCancel
             */
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.BackColor = Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.ForeColor = Color.Black;
            this.btnCancel.Location = new Point(491, 443);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(135, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            /*
             * btnOK
             */
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.BackColor = Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnOK.ForeColor = Color.Black;
            this.btnOK.Location = new Point(350, 443);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(135, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            /*
             * checkHouseRules
             */
            this.checkHouseRules.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkHouseRules.BackColor = Color.Black;
            this.checkHouseRules.BorderStyle = BorderStyle.FixedSingle;
            this.checkHouseRules.ForeColor = Color.Lime;
            this.checkHouseRules.FormattingEnabled = true;
            this.checkHouseRules.HorizontalScrollbar = true;
            this.checkHouseRules.IntegralHeight = false;
            this.checkHouseRules.Location = new Point(6, 19);
            this.checkHouseRules.Name = "checkHouseRules";
            this.checkHouseRules.Size = new Size(602, 155);
            this.checkHouseRules.TabIndex = 0;
            this.checkHouseRules.ItemCheck += new ItemCheckEventHandler(this.checkHouseRules_ItemCheck);
            /*
             * groupBox1
             */
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.BackColor = Color.Transparent;
            this.groupBox1.Controls.Add(this.chkSaveBlueprintMetadata);
            this.groupBox1.Controls.Add(this.chkPreferBase64ImagesForChars);
            this.groupBox1.Controls.Add(this.chkAutohideSoundPanel);
            this.groupBox1.Controls.Add(this.chkShowVisibleFrame);
            this.groupBox1.Controls.Add(this.chkAutoshowPWindow);
            this.groupBox1.ForeColor = Color.Lime;
            this.groupBox1.Location = new Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(614, 148);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Allgemeine Optionen";
            /*
             * chkSaveBlueprintMetadata
             */
            this.chkSaveBlueprintMetadata.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.chkSaveBlueprintMetadata.Location = new Point(6, 119);
            this.chkSaveBlueprintMetadata.Name = "chkSaveBlueprintMetadata";
            this.chkSaveBlueprintMetadata.Size = new Size(602, 19);
            this.chkSaveBlueprintMetadata.TabIndex = 4;
            this.chkSaveBlueprintMetadata.Text = "Zusatzinformationen zu bereits verwendeten Lageplänen speichern";
            this.chkSaveBlueprintMetadata.UseVisualStyleBackColor = true;
            /*
             * chkPreferBase64ImagesForChars
             */
            this.chkPreferBase64ImagesForChars.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.chkPreferBase64ImagesForChars.Location = new Point(6, 94);
            this.chkPreferBase64ImagesForChars.Name = "chkPreferBase64ImagesForChars";
            this.chkPreferBase64ImagesForChars.Size = new Size(602, 19);
            this.chkPreferBase64ImagesForChars.TabIndex = 3;
            this.chkPreferBase64ImagesForChars.Text = "Bilder beim Export in die Charakterdatei einbetten";
            this.chkPreferBase64ImagesForChars.UseVisualStyleBackColor = true;
            /*
             * chkAutohideSoundPanel
             */
            this.chkAutohideSoundPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.chkAutohideSoundPanel.Location = new Point(6, 69);
            this.chkAutohideSoundPanel.Name = "chkAutohideSoundPanel";
            this.chkAutohideSoundPanel.Size = new Size(602, 19);
            this.chkAutohideSoundPanel.TabIndex = 2;
            this.chkAutohideSoundPanel.Text = "Geräuscheleiste automatisch verstecken";
            this.chkAutohideSoundPanel.UseVisualStyleBackColor = true;
            /*
             * chkShowVisibleFrame
             */
            this.chkShowVisibleFrame.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.chkShowVisibleFrame.Location = new Point(6, 44);
            this.chkShowVisibleFrame.Name = "chkShowVisibleFrame";
            this.chkShowVisibleFrame.Size = new Size(602, 19);
            this.chkShowVisibleFrame.TabIndex = 1;
            this.chkShowVisibleFrame.Text = "Sichtbaren Bereich des Präsentationsfensters anzeigen, wenn kleiner als eigener Sichtbereich";
            this.chkShowVisibleFrame.UseVisualStyleBackColor = true;
            /*
             * chkAutoshowPWindow
             */
            this.chkAutoshowPWindow.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.chkAutoshowPWindow.Location = new Point(6, 19);
            this.chkAutoshowPWindow.Name = "chkAutoshowPWindow";
            this.chkAutoshowPWindow.Size = new Size(602, 19);
            this.chkAutoshowPWindow.TabIndex = 0;
            this.chkAutoshowPWindow.Text = "Präsentationsfenster automatisch bei Programmstart zeigen";
            this.chkAutoshowPWindow.UseVisualStyleBackColor = true;
            /*
             * groupBox2
             */
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.BackColor = Color.Transparent;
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
            this.groupBox2.ForeColor = Color.Lime;
            this.groupBox2.Location = new Point(12, 166);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(614, 76);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Standardordner";
            /*
             * btnDirSounds
             */
            this.btnDirSounds.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnDirSounds.ForeColor = Color.Black;
            this.btnDirSounds.Location = new Point(585, 45);
            this.btnDirSounds.Name = "btnDirSounds";
            this.btnDirSounds.Size = new Size(25, 20);
            this.btnDirSounds.TabIndex = 7;
            this.btnDirSounds.Text = "...";
            this.btnDirSounds.UseVisualStyleBackColor = true;
            this.btnDirSounds.Click += new EventHandler(this.btnDirSounds_Click);
            /*
             * textDirSounds
             */
            this.textDirSounds.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.textDirSounds.Location = new Point(413, 45);
            this.textDirSounds.Name = "textDirSounds";
            this.textDirSounds.Size = new Size(166, 20);
            this.textDirSounds.TabIndex = 6;
            /*
             * btnDirBlueprints
             */
            this.btnDirBlueprints.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnDirBlueprints.ForeColor = Color.Black;
            this.btnDirBlueprints.Location = new Point(585, 19);
            this.btnDirBlueprints.Name = "btnDirBlueprints";
            this.btnDirBlueprints.Size = new Size(25, 20);
            this.btnDirBlueprints.TabIndex = 5;
            this.btnDirBlueprints.Text = "...";
            this.btnDirBlueprints.UseVisualStyleBackColor = true;
            this.btnDirBlueprints.Click += new EventHandler(this.btnDirBlueprints_Click);
            /*
             * textDirBlueprints
             */
            this.textDirBlueprints.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.textDirBlueprints.Location = new Point(413, 19);
            this.textDirBlueprints.Name = "textDirBlueprints";
            this.textDirBlueprints.Size = new Size(166, 20);
            this.textDirBlueprints.TabIndex = 4;
            /*
             * btnDirCharImages
             */
            this.btnDirCharImages.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnDirCharImages.ForeColor = Color.Black;
            this.btnDirCharImages.Location = new Point(280, 45);
            this.btnDirCharImages.Name = "btnDirCharImages";
            this.btnDirCharImages.Size = new Size(25, 20);
            this.btnDirCharImages.TabIndex = 3;
            this.btnDirCharImages.Text = "...";
            this.btnDirCharImages.UseVisualStyleBackColor = true;
            this.btnDirCharImages.Click += new EventHandler(this.btnDirCharImages_Click);
            /*
             * textDirCharImages
             */
            this.textDirCharImages.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textDirCharImages.Location = new Point(108, 45);
            this.textDirCharImages.Name = "textDirCharImages";
            this.textDirCharImages.Size = new Size(166, 20);
            this.textDirCharImages.TabIndex = 2;
            /*
             * btnDirCharFiles
             */
            this.btnDirCharFiles.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnDirCharFiles.ForeColor = Color.Black;
            this.btnDirCharFiles.Location = new Point(280, 19);
            this.btnDirCharFiles.Name = "btnDirCharFiles";
            this.btnDirCharFiles.Size = new Size(25, 20);
            this.btnDirCharFiles.TabIndex = 1;
            this.btnDirCharFiles.Text = "...";
            this.btnDirCharFiles.UseVisualStyleBackColor = true;
            this.btnDirCharFiles.Click += new EventHandler(this.btnDirCharFiles_Click);
            /*
             * textDirCharFiles
             */
            this.textDirCharFiles.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textDirCharFiles.Location = new Point(108, 19);
            this.textDirCharFiles.Name = "textDirCharFiles";
            this.textDirCharFiles.Size = new Size(166, 20);
            this.textDirCharFiles.TabIndex = 0;
            /*
             * lblDirSounds
             */
            this.lblDirSounds.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblDirSounds.Location = new Point(311, 45);
            this.lblDirSounds.Name = "lblDirSounds";
            this.lblDirSounds.Size = new Size(96, 19);
            this.lblDirSounds.TabIndex = 3;
            this.lblDirSounds.Text = "Geräuschdateien:";
            this.lblDirSounds.TextAlign = ContentAlignment.MiddleLeft;
            /*
             * lblDirBlueprints
             */
            this.lblDirBlueprints.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblDirBlueprints.Location = new Point(311, 19);
            this.lblDirBlueprints.Name = "lblDirBlueprints";
            this.lblDirBlueprints.Size = new Size(96, 19);
            this.lblDirBlueprints.TabIndex = 2;
            this.lblDirBlueprints.Text = "Gebäudepläne:";
            this.lblDirBlueprints.TextAlign = ContentAlignment.MiddleLeft;
            /*
             * lblDirCharImages
             */
            this.lblDirCharImages.Location = new Point(6, 46);
            this.lblDirCharImages.Name = "lblDirCharImages";
            this.lblDirCharImages.Size = new Size(96, 19);
            this.lblDirCharImages.TabIndex = 1;
            this.lblDirCharImages.Text = "Charakterbilder:";
            this.lblDirCharImages.TextAlign = ContentAlignment.MiddleLeft;
            /*
             * lblDirCharFiles
             */
            this.lblDirCharFiles.Location = new Point(6, 19);
            this.lblDirCharFiles.Name = "lblDirCharFiles";
            this.lblDirCharFiles.Size = new Size(96, 19);
            this.lblDirCharFiles.TabIndex = 0;
            this.lblDirCharFiles.Text = "Charakterdateien:";
            this.lblDirCharFiles.TextAlign = ContentAlignment.MiddleLeft;
            /*
             * groupBox3
             */
            this.groupBox3.Anchor = ((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)
                                      | AnchorStyles.Right));
            this.groupBox3.BackColor = Color.Transparent;
            this.groupBox3.Controls.Add(this.checkHouseRules);
            this.groupBox3.ForeColor = Color.Lime;
            this.groupBox3.Location = new Point(12, 257);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(614, 180);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Aktiviere offizielle Hausregelvorschläge (GRW S.69)";
            /*
             * OptionDialog
             */
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = ((Image)(resources.GetObject("$this.BackgroundImage")));
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(638, 478);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.ForeColor = Color.Lime;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new Size(530, 400);
            this.Name = "OptionDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Optionen";
            this.Deactivate += new EventHandler(this.OptionDialog_Deactivate);
            this.Activated += new EventHandler(this.OptionDialog_Activated);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
