// Small replacement for the CristiPotlog wizard control (CristiPotlog.Controls.WizardPage), which can't be had:
// written from its callers in Squad Manager (UI/NewActorWizard*.cs), with only the members they use.
using System.Drawing;
using System.Windows.Forms;

namespace CristiPotlog.Controls
{
    public enum WizardPageStyle
    {
        /// <summary> Header band with title, description and the wizard's header image. </summary>
        Standard,
        /// <summary> The wizard's welcome image on the left, title and description beside it. </summary>
        Welcome,
        /// <summary> Drawn like a welcome page; the last page of a wizard. </summary>
        Finish
    }

    /// <summary> One page of a wizard; it paints its own header (title and description). </summary>
    public class WizardPage : Panel
    {
        private const int HeaderHeight = 64;
        private const int WelcomeImageWidth = 164;

        private string title = "";
        private string description = "";
        private WizardPageStyle style = WizardPageStyle.Standard;

        public WizardPage()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        internal Wizard Wizard { get; set; }

        public string Title
        {
            get { return title; }
            set { title = value ?? ""; Invalidate(); }
        }

        public string Description
        {
            get { return description; }
            set { description = value ?? ""; Invalidate(); }
        }

        public WizardPageStyle Style
        {
            get { return style; }
            set { style = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            using (Font titleFont = new Font(Font.FontFamily, style == WizardPageStyle.Standard ? 9f : 12f, FontStyle.Bold))
            {
                if (style == WizardPageStyle.Standard)
                {
                    Rectangle header = new Rectangle(0, 0, Width, HeaderHeight);
                    g.FillRectangle(SystemBrushes.Window, header);
                    int textRight = Width - 8;
                    Image image = Wizard != null ? Wizard.HeaderImage : null;
                    if (image != null)
                    {
                        int size = HeaderHeight - 8;
                        Rectangle imageRect = new Rectangle(Width - size - 4, 4, size, size);
                        g.DrawImage(image, imageRect);
                        textRight = imageRect.Left - 4;
                    }
                    g.DrawString(title, titleFont, SystemBrushes.WindowText, new RectangleF(8, 8, textRight - 8, 18));
                    g.DrawString(description, Font, SystemBrushes.WindowText, new RectangleF(16, 28, textRight - 16, HeaderHeight - 30));
                    g.DrawLine(SystemPens.ControlDark, 0, HeaderHeight - 2, Width, HeaderHeight - 2);
                    g.DrawLine(SystemPens.ControlLightLight, 0, HeaderHeight - 1, Width, HeaderHeight - 1);
                }
                else
                {
                    g.FillRectangle(SystemBrushes.Window, ClientRectangle);
                    Image image = Wizard != null ? Wizard.WelcomeImage : null;
                    if (image != null)
                        g.DrawImage(image, new Rectangle(0, 0, WelcomeImageWidth, Height));
                    int left = WelcomeImageWidth + 8;
                    SizeF titleSize = g.MeasureString(title, titleFont, Width - left - 8);
                    g.DrawString(title, titleFont, SystemBrushes.WindowText, new RectangleF(left, 8, Width - left - 8, titleSize.Height));
                    g.DrawString(description, Font, SystemBrushes.WindowText,
                        new RectangleF(left, 16 + titleSize.Height, Width - left - 8, Height - 24 - titleSize.Height));
                }
            }
        }
    }
}
