/*
 * A modal dialog that builds a new Marker from its inputs. getMarker reads the name, style, size,
 * colour and, if the box is checked, the picture, and attaches whatever MarkerData the caller set.
 * The preview box paints by calling getMarker itself, so it shows the marker the caller would
 * receive.
 */
namespace ImageViewer
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog to choose a marker: name, style, colour, size and (if given) a picture; data given by the caller is bound to it.
    /// </summary>
    public class SelectMarker : Form
    {
        /// <summary>
        /// Order must follow Marker.Style from Circle onward, since getMarker adds 1 to the
        /// selected index.
        /// </summary>
        private static readonly string[] styleNames = { "Kreis", "Klammer", "Klammer umgekehrt", "X", "Fadenkreuz", "Diamant", "Rechteck", "Dreieck" };
        private readonly TextBox txtName = new TextBox();
        private readonly ComboBox comboStyle = new ComboBox();
        private readonly NumericUpDown numSize = new NumericUpDown();
        private readonly Button btnColor = new Button();
        private readonly CheckBox chkImage = new CheckBox();
        private readonly PictureBox picPreview = new PictureBox();
        private Color m_color;
        private Image m_image;
        private MarkerData m_data;

        public SelectMarker()
        {
            Text = "Marker setzen";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 200);
            // Takes the next colour from the shared cycle at construction, even if the dialog is
            // then cancelled.
            m_color = Marker.getAutoColor();
            addRow("Name:", txtName, 10);
            comboStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            comboStyle.Items.AddRange(styleNames);
            comboStyle.SelectedIndex = 0;
            addRow("Form:", comboStyle, 40);
            // Size ranges from 4 to 60 pixels, starting at 10.
            numSize.Minimum = 4;
            numSize.Maximum = 60;
            numSize.Value = 10;
            addRow("Größe:", numSize, 70);
            btnColor.Text = "Farbe...";
            btnColor.Click += delegate
            {
                using (ColorDialog cd = new ColorDialog { Color = m_color })
                    if (cd.ShowDialog(this) == DialogResult.OK)
                        setColor(cd.Color);
            };
            addRow("Farbe:", btnColor, 100);
            chkImage.Text = "Bild verwenden";
            // Disabled until setMarkerImage supplies a picture.
            chkImage.Enabled = false;
            chkImage.SetBounds(80, 130, 140, 22);
            picPreview.SetBounds(230, 100, 56, 56);
            picPreview.BorderStyle = BorderStyle.FixedSingle;
            // The preview is drawn at 1:1, centred. Because it calls getMarker, each paint also
            // applies typed NumericUpDown text.
            picPreview.Paint += (s, e) => getMarker().Draw(e.Graphics, picPreview.Width / 2, picPreview.Height / 2, 1.0f);
            EventHandler update = (s, e) => picPreview.Invalidate();
            comboStyle.SelectedIndexChanged += update;
            numSize.ValueChanged += update;
            chkImage.CheckedChanged += update;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel };
            ok.SetBounds(130, 165, 75, 25);
            cancel.SetBounds(212, 165, 75, 25);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { chkImage, picPreview, ok, cancel });
            setColor(m_color);
        }

        private void addRow(string label, Control c, int y)
        {
            Controls.Add(new Label { Text = label, Location = new Point(10, y + 3), AutoSize = true });
            // Buttons are 100 pixels wide, other inputs 140.
            c.SetBounds(80, y, c is Button ? 100 : 140, 22);
            Controls.Add(c);
        }

        public void setMarkerName(string name)
        {
            txtName.Text = name;
        }

        public void setMarkerData(MarkerData data)
        {
            m_data = data;
        }

        public void setColor(Color c)
        {
            m_color = c;
            btnColor.BackColor = c;
            picPreview.Invalidate();
        }

        public void setMarkerImage(Image img)
        {
            m_image = img;
            // A picture both enables and checks the box; null unchecks and disables it.
            chkImage.Enabled = chkImage.Checked = img != null;
        }

        public Marker getMarker()
        {
            NumericUpDownHelper.acceptTypedValues(this);
            // The +1 skips Style.None, so index 0 becomes Circle.
            Marker m = new Marker((Marker.Style)(comboStyle.SelectedIndex + 1), m_color, (int)numSize.Value);
            // An empty name becomes null, and DrawImage draws no label for a marker whose Name is
            // null.
            m.Name = txtName.Text.Length > 0 ? txtName.Text : null;
            if (chkImage.Checked)
                m.Pic = m_image;
            m.Data = m_data;
            return m;
        }
    }
}
