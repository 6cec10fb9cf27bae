/*
 * Downloads one picture from a typed address and hands it to the caller. The load button
 * normalizes the address, starts an asynchronous download on a fresh WebClient and passes that
 * client as the user state. The completion handler accepts only the result whose state matches the
 * current client. It then decodes the bytes into a bitmap and shows it. Picture keeps the last
 * picture decoded successfully, and the accept button is enabled only after such a decode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Squad_Manager.UI
{
    /// <summary>
    /// Loads a picture from the web: the address is typed in, the picture fetched and shown;
    /// "Übernehmen" closes the window with DialogResult.OK and the picture in Picture.
    /// </summary>
    public class ImageWebBrowser : Form
    {
        private IContainer components;
        private Label labelAddress;
        private TextBox textAddress;
        private Button buttonLoad;
        private PictureBox picture;
        private Label labelStatus;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// The download in flight, or null when none is running; it doubles as the user state, so
        /// the completion handler can tell the current request from superseded ones.
        /// </summary>
        private WebClient m_client;
        /// <summary>
        /// Owned by the dialog: it is replaced and disposed when a newer picture is decoded, and it
        /// is the same instance the picture box shows.
        /// </summary>
        private Image m_picture;

        public ImageWebBrowser()
        {
            InitializeComponent();
        }

        /// <summary>The fetched picture, null if none could be loaded.</summary>
        public Image Picture
        {
            get { return m_picture; }
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            string address = textAddress.Text.Trim();
            if (address.Length == 0)
                return;
            // An address without a scheme separator gets http prefixed, so a bare host and path
            // still parse as an absolute URI.
            if (!address.Contains("://"))
                address = "http://" + address;
            Uri uri;
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
            {
                labelStatus.Text = "Ungültige Adresse.";
                return;
            }
            // A running download is cancelled and replaced; its completion still arrives but is
            // dropped by the user-state check.
            if (m_client != null)
                m_client.CancelAsync();
            m_client = new WebClient();
            m_client.DownloadDataCompleted += client_DownloadDataCompleted;
            labelStatus.Text = "Lade " + uri + " ...";
            buttonOK.Enabled = false;
            m_client.DownloadDataAsync(uri, m_client);
        }

        private void client_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            if (e.UserState != m_client)
                return;     // an older request
            m_client.Dispose();
            m_client = null;
            if (e.Cancelled)
                return;
            if (e.Error != null)
            {
                labelStatus.Text = Messages.Error + ": " + e.Error.Message;
                return;
            }
            try
            {
                // copy it, so the stream may be closed
                Image loaded;
                using (MemoryStream ms = new MemoryStream(e.Result))
                using (Image img = Image.FromStream(ms))
                {
                    loaded = new Bitmap(img);
                }
                // The new image is shown before the old one is disposed, so the picture box never
                // holds a disposed image.
                picture.Image = loaded;
                if (m_picture != null)
                    m_picture.Dispose();
                m_picture = loaded;
                labelStatus.Text = String.Format("{0} x {1}", loaded.Width, loaded.Height);
                buttonOK.Enabled = true;
            }
            catch (Exception ex)
            {
                labelStatus.Text = Messages.AnErrorOccuredWhileLoadingTheCharacterImage + " " + ex.Message;
            }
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

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (m_client != null)
                m_client.CancelAsync();
            base.OnFormClosed(e);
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
            this.labelAddress = new Label();
            this.textAddress = new TextBox();
            this.buttonLoad = new Button();
            this.picture = new PictureBox();
            this.labelStatus = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            ((ISupportInitialize)this.picture).BeginInit();
            this.SuspendLayout();
            // 
            // labelAddress
            // 
            this.labelAddress.BackColor = Color.Transparent;
            this.labelAddress.Location = new Point(12, 15);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new Size(60, 20);
            this.labelAddress.Text = "Adresse:";
            // 
            // textAddress
            // 
            this.textAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textAddress.Location = new Point(78, 12);
            this.textAddress.Name = "textAddress";
            this.textAddress.Size = new Size(300, 20);
            this.textAddress.TabIndex = 0;
            // 
            // buttonLoad
            // 
            this.buttonLoad.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonLoad.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonLoad.ForeColor = Color.Black;
            this.buttonLoad.Location = new Point(386, 10);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new Size(86, 23);
            this.buttonLoad.TabIndex = 1;
            this.buttonLoad.Text = "Laden";
            this.buttonLoad.UseVisualStyleBackColor = false;
            this.buttonLoad.Click += new EventHandler(this.buttonLoad_Click);
            // 
            // picture
            // 
            this.picture.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.picture.BackColor = Color.Black;
            this.picture.BorderStyle = BorderStyle.FixedSingle;
            this.picture.Location = new Point(12, 42);
            this.picture.Name = "picture";
            this.picture.Size = new Size(460, 330);
            this.picture.SizeMode = PictureBoxSizeMode.Zoom;
            // 
            // labelStatus
            // 
            this.labelStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelStatus.BackColor = Color.Transparent;
            this.labelStatus.Location = new Point(12, 380);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new Size(460, 18);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonOK.Enabled = false;
            this.buttonOK.ForeColor = Color.Black;
            this.buttonOK.Location = new Point(286, 404);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(90, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "Übernehmen";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.BackColor = Color.FromArgb(255, 192, 192);
            this.buttonCancel.ForeColor = Color.Black;
            this.buttonCancel.Location = new Point(382, 404);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(90, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // ImageWebBrowser
            // 
            this.AcceptButton = this.buttonLoad;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.ClientSize = new Size(484, 438);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.picture);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.textAddress);
            this.Controls.Add(this.labelAddress);
            this.ForeColor = Color.Lime;
            this.MinimumSize = new Size(320, 240);
            this.Name = "ImageWebBrowser";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Bild aus dem Internet laden";
            ((ISupportInitialize)this.picture).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
