/*
 * A fixed-size modal dialog that collects a host, port, user name and password. Its OK and Cancel
 * buttons set the form's DialogResult, so showing it as a dialog closes it with that result. OK
 * stays disabled until both host and user name contain non-whitespace text. Callers then read the
 * entered values through the read-only properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ImageViewer;

namespace SquadManagerRemoteViewer
{
    /*
     * Asks the player for the server to connect to: host, port, user name and password.
     */
    public class ConnectToServer : Form
    {
        private TextBox textHost;
        private NumericUpDown numPort;
        private TextBox textUsername;
        private TextBox textPassword;
        private Button buttonOK;

        public ConnectToServer()
        {
            Text = "Mit Server verbinden";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 150);

            textHost = new TextBox();
            numPort = new NumericUpDown();
            // Minimum and Maximum are set before Value, so the default port must lie within
            // 1024..65535 or NumericUpDown rejects it.
            numPort.Minimum = 1024;
            numPort.Maximum = 65535;
            numPort.Value = NetworkBase.defaultPort;
            textUsername = new TextBox();
            textPassword = new TextBox();
            textPassword.UseSystemPasswordChar = true;

            addRow(0, "Server:", textHost);
            addRow(1, "Port:", numPort);
            addRow(2, "Benutzername:", textUsername);
            addRow(3, "Passwort:", textPassword);

            buttonOK = new Button();
            buttonOK.Text = "Verbinden";
            buttonOK.DialogResult = DialogResult.OK;
            // Both fields start empty, so OK starts disabled; inputChanged turns it on later.
            buttonOK.Enabled = false;
            buttonOK.SetBounds(132, 118, 75, 23);
            Button buttonCancel = new Button();
            buttonCancel.Text = "Abbrechen";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.SetBounds(213, 118, 75, 23);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            // Enter triggers OK and Escape triggers Cancel, but Enter does nothing while OK is
            // disabled.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;

            // host and user name are needed to log in
            textHost.TextChanged += new EventHandler(inputChanged);
            textUsername.TextChanged += new EventHandler(inputChanged);
        }

        /// <summary>
        /// Rows are spaced 25 px apart, with the label 3 px lower than its input to line up the
        /// text. For example, row 3 puts the label at y=90 and the input at y=87, so the input ends
        /// at 107, above the buttons at 118.
        /// </summary>
        private void addRow(int row, string caption, Control input)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(12, 15 + row * 25, 90, 20);
            input.SetBounds(108, 12 + row * 25, 180, 20);
            Controls.Add(label);
            Controls.Add(input);
        }

        private void inputChanged(object sender, EventArgs e)
        {
            // Whitespace-only text counts as empty, so a host of "   " keeps OK disabled.
            buttonOK.Enabled = textHost.Text.Trim() != "" && textUsername.Text.Trim() != "";
        }

        public string Host
        {
            get { return textHost.Text.Trim(); }
        }

        public uint Port
        {
            // The spin box range 1024..65535 always fits in uint.
            get { return (uint)numPort.Value; }
        }

        public string Username
        {
            get { return textUsername.Text.Trim(); }
        }

        public string Password
        {
            // The password is not trimmed, unlike Host and Username, so leading and trailing
            // spaces are kept.
            get { return textPassword.Text; }
        }
    }
}
