/*
 * A dialog that edits a list of command strings. The constructor fills the list box from the given
 * list and keeps its own copy of it. The Browse, Add and Remove buttons change only the list box,
 * and getActions reads the list box after OK and the kept copy in every other case. While the
 * dialog is active it sets Form1's text-input block, and it lifts the block again on Deactivate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Squad_Manager.UI
{
    /// <summary> Edits the external actions of a scene: commands (programs, files, addresses) that are started when the scene is opened. </summary>
    public class SceneActions : Form
    {
        private IContainer components;
        private ListBox listActions;
        private TextBox textCommand;
        private Button buttonBrowse;
        private Button buttonAdd;
        private Button buttonRemove;
        private Button buttonOK;
        private Button buttonCancel;
        private List<string> originalActions;

        public SceneActions(List<string> actions)
        {
            InitializeComponent();
            // The copy is separate from the caller's list, so a later change to that list does not
            // alter the result getActions gives after Cancel.
            originalActions = new List<string>(actions);
            foreach (string action in actions)
                listActions.Items.Add(action);
        }

        /// <summary> The edited list if the dialog was closed with OK, else the list it was opened with. </summary>
        public List<string> getActions()
        {
            // Cancel, Escape and closing by the window border all land here, and each call returns
            // a new copy of the opening list.
            if (DialogResult != DialogResult.OK)
                return new List<string>(originalActions);
            List<string> actions = new List<string>(listActions.Items.Count);
            foreach (object item in listActions.Items)
                actions.Add((string)item);
            return actions;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Programm oder Datei wählen";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    textCommand.Text = dlg.FileName;
            }
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // Input that is empty or only whitespace is ignored, and the text box is cleared only
            // after a successful add. Duplicates are not checked.
            string command = textCommand.Text.Trim();
            if (command.Length == 0)
                return;
            listActions.Items.Add(command);
            textCommand.Text = "";
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no item is selected, and then the click does nothing.
            if (listActions.SelectedIndex >= 0)
                listActions.Items.RemoveAt(listActions.SelectedIndex);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void SceneActions_Activated(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(true);
        }

        private void SceneActions_Deactivate(object sender, EventArgs e)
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

        /// <summary>
        /// UseVisualStyleBackColor must be false, or the light green BackColor would not be drawn.
        /// </summary>
        private Button newButton(string text, Point location, EventHandler click)
        {
            Button b = new Button();
            b.BackColor = Color.FromArgb(192, 255, 192);
            b.ForeColor = Color.Black;
            b.Location = location;
            b.Size = new Size(90, 25);
            b.Text = text;
            b.UseVisualStyleBackColor = false;
            b.Click += click;
            return b;
        }

        /// <summary>
        /// The AcceptButton is OK, so pressing Enter in the command box closes the dialog rather
        /// than adding the command. Escape triggers Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.listActions = new ListBox();
            this.textCommand = new TextBox();
            this.buttonBrowse = newButton("Durchsuchen...", new Point(298, 196), new EventHandler(this.buttonBrowse_Click));
            this.buttonAdd = newButton("Hinzufügen", new Point(298, 226), new EventHandler(this.buttonAdd_Click));
            this.buttonRemove = newButton("Entfernen", new Point(298, 12), new EventHandler(this.buttonRemove_Click));
            this.buttonOK = newButton("OK", new Point(198, 264), new EventHandler(this.buttonOK_Click));
            this.buttonCancel = newButton("Abbrechen", new Point(298, 264), new EventHandler(this.buttonCancel_Click));
            this.SuspendLayout();

            this.listActions.BackColor = Color.Black;
            this.listActions.BorderStyle = BorderStyle.FixedSingle;
            this.listActions.ForeColor = Color.Lime;
            this.listActions.HorizontalScrollbar = true;
            this.listActions.Location = new Point(12, 12);
            this.listActions.Size = new Size(276, 174);

            this.textCommand.BackColor = Color.Black;
            this.textCommand.ForeColor = Color.Lime;
            this.textCommand.Location = new Point(12, 228);
            this.textCommand.Size = new Size(276, 20);

            Label labelCommand = new Label();
            labelCommand.AutoSize = true;
            labelCommand.BackColor = Color.Transparent;
            labelCommand.Location = new Point(12, 204);
            labelCommand.Text = "Befehl (beim Öffnen der Szene ausgeführt):";

            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.ClientSize = new Size(400, 301);
            this.Controls.Add(this.listActions);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(labelCommand);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textCommand);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "SceneActions";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Externe Aktionen der Szene";
            this.Activated += new EventHandler(this.SceneActions_Activated);
            this.Deactivate += new EventHandler(this.SceneActions_Deactivate);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
