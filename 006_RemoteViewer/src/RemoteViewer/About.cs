/*
 * An about box built entirely in the constructor: one label with the viewer's description and the
 * version from Application.ProductVersion, and one OK button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SquadManagerRemoteViewer
{
    /*
     * Shows the program's name and version.
     */
    public class About : Form
    {
        public About()
        {
            Text = "Über " + Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 130);

            Label info = new Label();
            info.Text = String.Format("Squad Manager RemoteViewer\nVersion {0}\n\nZeigt den Spielern die Karte des Spielleiters,\ndie dieser mit Squad Manager im Netzwerk freigibt.",
                Application.ProductVersion);
            info.SetBounds(12, 12, 296, 80);

            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(233, 98, 75, 23);

            Controls.Add(info);
            Controls.Add(buttonOK);
            // The OK button is both accept and cancel button and carries DialogResult.OK, so
            // Enter, Escape and a click all close the box shown with ShowDialog with the result
            // OK.
            AcceptButton = buttonOK;
            CancelButton = buttonOK;
        }
    }
}
