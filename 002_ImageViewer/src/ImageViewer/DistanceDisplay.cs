/*
 * Formats a measured distance in metres or feet and shows it in a small tool window that opens
 * next to the mouse cursor. The static format method is also used by the map control, which draws
 * the same text beside its ruler line, so both readings match.
 */
namespace ImageViewer
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Small tool window of the ruler: shows the measured distance in metres or in feet.
    /// </summary>
    public class DistanceDisplay : Form
    {
        /// <summary>
        /// Feet in one metre, from 0.3048 m per foot (about 3.2808). askForLength divides by it to
        /// turn a length typed in feet back into metres.
        /// </summary>
        public const double FeetPerMeter = 1.0 / 0.3048;
        private readonly Label lblDistance;

        public DistanceDisplay()
        {
            lblDistance = new Label();
            lblDistance.Dock = DockStyle.Fill;
            lblDistance.TextAlign = ContentAlignment.MiddleCenter;
            lblDistance.Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold);
            lblDistance.Text = "-";
            Controls.Add(lblDistance);
            Text = "Entfernung";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            // Manual start position is what makes this Location take effect: the window appears 16
            // pixels right of and below the cursor position at construction time.
            Location = new Point(Cursor.Position.X + 16, Cursor.Position.Y + 16);
            ClientSize = new Size(160, 48);
        }

        public void showDistance(double meters, bool metric)
        {
            lblDistance.Text = format(meters, metric);
        }

        internal static string format(double meters, bool metric)
        {
            // One decimal place. 12.34 m shows as "12.3 m"; in feet, 12.34 × 3.2808 = 40.49, shown
            // as "40.5 ft".
            return metric ? String.Format("{0:0.0} m", meters) : String.Format("{0:0.0} ft", meters * FeetPerMeter);
        }
    }
}
