/*
 * Edits a scene's name and notes in two text boxes. SceneName and Notes read the boxes directly,
 * so they return the current text at any moment. While the window is active, it asks the main form
 * to block its text input, and it lifts the block on deactivation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Squad_Manager.UI
{
    /// <summary> Editor for the name and the notes of a scene; the scene reads both back when it is saved or the window closes. </summary>
    public class SceneNotes : Form
    {
        private IContainer components;
        private Label labelName;
        private TextBox textName;
        private TextBox textNotes;
        private Button buttonClose;

        public SceneNotes(string sceneName, string notes)
        {
            InitializeComponent();
            textName.Text = sceneName;
            textNotes.Text = notes;
        }

        public string SceneName
        {
            get { return textName.Text; }
        }

        public string Notes
        {
            get { return textNotes.Text; }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The block is turned on at each activation and off at each deactivation, so it holds only
        /// while this window has focus.
        /// </summary>
        private void SceneNotes_Activated(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(true);
        }

        private void SceneNotes_Deactivate(object sender, EventArgs e)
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
            this.components = new Container();
            this.labelName = new Label();
            this.textName = new TextBox();
            this.textNotes = new TextBox();
            this.buttonClose = new Button();
            this.SuspendLayout();

            this.labelName.AutoSize = true;
            this.labelName.BackColor = Color.Transparent;
            this.labelName.Location = new Point(12, 15);
            this.labelName.Text = "Name der Szene:";

            this.textName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textName.BackColor = Color.Black;
            this.textName.ForeColor = Color.Lime;
            this.textName.Location = new Point(120, 12);
            this.textName.Size = new Size(268, 20);

            this.textNotes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textNotes.BackColor = Color.Black;
            this.textNotes.ForeColor = Color.Lime;
            this.textNotes.Location = new Point(12, 42);
            this.textNotes.Multiline = true;
            this.textNotes.AcceptsReturn = true;
            this.textNotes.ScrollBars = ScrollBars.Vertical;
            this.textNotes.Size = new Size(376, 250);

            this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonClose.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonClose.ForeColor = Color.Black;
            this.buttonClose.Location = new Point(298, 302);
            this.buttonClose.Size = new Size(90, 25);
            this.buttonClose.Text = "Schließen";
            this.buttonClose.UseVisualStyleBackColor = false;
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);

            this.CancelButton = this.buttonClose;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.ClientSize = new Size(400, 339);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textName);
            this.Controls.Add(this.textNotes);
            this.Controls.Add(this.buttonClose);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new Size(300, 200);
            this.Name = "SceneNotes";
            this.ShowInTaskbar = false;
            this.Text = "Notizen zur Szene";
            this.Activated += new EventHandler(this.SceneNotes_Activated);
            this.Deactivate += new EventHandler(this.SceneNotes_Deactivate);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
