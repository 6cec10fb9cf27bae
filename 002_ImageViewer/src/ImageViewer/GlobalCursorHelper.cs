namespace ImageViewer
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    public static class GlobalCursorHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct ICONINFO
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [DllImport("user32.dll", EntryPoint="CreateIconIndirect")]
        private static extern IntPtr CreateIconIndirect([In] ref ImageViewer.GlobalCursorHelper.ICONINFO iconInfo);

        [DllImport("user32.dll", EntryPoint="GetIconInfo")]
        private static extern bool GetIconInfo(IntPtr hIcon, out ImageViewer.GlobalCursorHelper.ICONINFO piconinfo);

        public static Cursor createCustomBrushCursor(int actualSize)
        {
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    int num2 = actualSize / 2;
                    Bitmap image = new Bitmap(actualSize, actualSize, PixelFormat.Format32bppArgb);
                    System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image);
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    graphics.DrawEllipse(new System.Drawing.Pen(Color.FromArgb(0x80, 0xff, 0xff, 0xff), 2f), 0, 0, actualSize - 1, actualSize - 1);
                    graphics.DrawEllipse(new System.Drawing.Pen(Color.FromArgb(0x80, 0, 0, 0), 1f), 0, 0, actualSize - 1, actualSize - 1);
                    graphics.Flush();
                    graphics = null;
                    ImageViewer.GlobalCursorHelper.ICONINFO piconinfo = new ImageViewer.GlobalCursorHelper.ICONINFO();
                    GetIconInfo(image.GetHicon(), out piconinfo);
                    piconinfo.xHotspot = num2;
                    piconinfo.yHotspot = num2;
                    piconinfo.fIcon = false;
                    return new Cursor(CreateIconIndirect(ref piconinfo));
                }
                catch
                {
                    continue;
                }
            }
            return Cursors.No;
        }
    }
}
