using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Squad_Manager.Technical
{
    /// <summary>
    /// Helpers that the Windows API gave the program, done in managed code (so they run on Mono too).
    /// </summary>
    public static class ApiInterface
    {
        /// <summary>
        /// setProgressbarState treats any value other than Error or Paused, including undefined
        /// numbers, as Normal.
        /// </summary>
        public enum ProgressState { Normal = 1, Error = 2, Paused = 3 }

        /// <summary> Colours a progress bar like the Windows states: green, red (error), yellow (paused). </summary>
        public static void setProgressbarState(ProgressBar bar, ProgressState state)
        {
            switch (state)
            {
                case ProgressState.Error:
                    bar.ForeColor = Color.FromArgb(218, 38, 38);
                    break;
                case ProgressState.Paused:
                    bar.ForeColor = Color.FromArgb(218, 203, 38);
                    break;
                default:
                    bar.ForeColor = Color.FromArgb(6, 176, 37);
                    break;
            }
        }

        /// <summary> Hue 0..360, luminance and saturation 0..100 to an RGB colour. </summary>
        public static Color colorHlsToRgb(int hue, int luminance, int saturation)
        {
            // Hue is wrapped into 0..360 first, so -30 becomes 330. A saturation of 0 or less
            // gives a grey of the given luminance.
            double h = (hue % 360 + 360) % 360 / 360.0, l = luminance / 100.0, s = saturation / 100.0;
            if (s <= 0)
            {
                int v = (int)Math.Round(l * 255);
                return Color.FromArgb(v, v, v);
            }
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s;
            double p = 2 * l - q;
            // Example: hue 0, luminance 50, saturation 100 gives q = 1 and p = 0, which yields
            // (255, 0, 0).
            return Color.FromArgb(hueToChannel(p, q, h + 1.0 / 3), hueToChannel(p, q, h), hueToChannel(p, q, h - 1.0 / 3));
        }

        private static int hueToChannel(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            double c;
            if (t < 1.0 / 6) c = p + (q - p) * 6 * t;
            else if (t < 0.5) c = q;
            else if (t < 2.0 / 3) c = p + (q - p) * (2.0 / 3 - t) * 6;
            else c = p;
            // The channel is clamped because luminance or saturation above 100 can push c outside
            // 0..1 and make FromArgb throw.
            return Math.Max(0, Math.Min(255, (int)Math.Round(c * 255)));
        }

        /// <summary> Hands a window message to the control that owns the handle (its WndProc). </summary>
        public static void SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Handles that do not belong to a managed Control are dropped. WndProc is protected,
            // so it is reached through reflection.
            Control c = Control.FromHandle(hWnd);
            if (c == null)
                return;
            Message m = Message.Create(hWnd, (int)msg, wParam, lParam);
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            wndProc.Invoke(c, new object[] { m });
        }
    }
}
