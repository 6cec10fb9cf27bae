namespace ImageViewer
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Mono's NumericUpDown drops a single typed keystroke after its text was set to the text it
    /// already held; the handlers that read typed numbers call this first (not a ValueChanged
    /// handler: Mono sets the text only after that event).
    /// </summary>
    public static class NumericUpDownHelper
    {
        /// <summary> Sets each NumericUpDown under parent to the number its text shows, within Minimum..Maximum. </summary>
        public static void acceptTypedValues(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                NumericUpDown num = c as NumericUpDown;
                decimal typed;
                if (num != null && decimal.TryParse(num.Text, out typed) && typed != num.Value)
                    num.Value = Math.Max(num.Minimum, Math.Min(num.Maximum, typed));
                acceptTypedValues(c);
            }
        }
    }
}
