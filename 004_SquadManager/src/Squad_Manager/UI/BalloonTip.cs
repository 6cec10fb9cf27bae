using System;
using System.Windows.Forms;

namespace Squad_Manager.UI
{
    /// <summary>
    /// A short message shown as a balloon over a control; it closes itself after a few seconds.
    /// </summary>
    public class BalloonTip
    {
        private readonly string m_message;

        public BalloonTip(string message)
        {
            m_message = message;
        }

        public void ShowBalloon(Control target)
        {
            ToolTip tip = new ToolTip();
            tip.IsBalloon = true;
            tip.Show(m_message, target, target.Width / 2, target.Height / 2, 5000);
            Timer t = new Timer();
            t.Interval = 5500;
            t.Tick += delegate { t.Stop(); t.Dispose(); tip.Dispose(); };
            t.Start();
        }
    }
}
