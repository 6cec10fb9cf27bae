/*
 * Builds a mouse cursor showing a round brush outline: createCustomBrushCursor draws two
 * semi-transparent ring outlines on a square ARGB bitmap, and toCursorFile turns that bitmap into
 * an in-memory two-colour .cur file that the Cursor constructor reads.
 */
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
            // Any exception is swallowed and drawing starts again; after three failed attempts the
            // stock No cursor is returned instead of throwing.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    int hotspot = actualSize / 2;
                    Bitmap image = new Bitmap(actualSize, actualSize, PixelFormat.Format32bppArgb);
                    System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image);
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    graphics.DrawEllipse(new System.Drawing.Pen(Color.FromArgb(0x80, 0xff, 0xff, 0xff), 2f), 0, 0, actualSize - 1, actualSize - 1);
                    graphics.DrawEllipse(new System.Drawing.Pen(Color.FromArgb(0x80, 0, 0, 0), 1f), 0, 0, actualSize - 1, actualSize - 1);
                    graphics.Flush();
                    return new Cursor(toCursorFile(image, hotspot));
                }
                catch
                {
                    continue;
                }
            }
            return Cursors.No;
        }

        /// <summary>
        /// Writes the image as a two-colour .cur file (no user32 call, so it works on Mono as well), padded to a multiple of 8 pixels:
        /// visible pixels become white or black, the hot spot is at (hotspot, hotspot).
        /// </summary>
        private static System.IO.MemoryStream toCursorFile(Bitmap image, int hotspot)
        {
            // For a 20-pixel image, w = h = 24 and stride = 4 bytes per mask row (rows padded to
            // 32 bits), so each mask is 96 bytes.
            int w = (image.Width + 7) / 8 * 8, h = (image.Height + 7) / 8 * 8, stride = ((w + 31) / 32) * 4;
            byte[] xor = new byte[stride * h], and = new byte[stride * h];
            // AND bits start at 1 (transparent), so the padding pixels stay invisible.
            for (int k = 0; k < and.Length; k++) and[k] = 0xFF;
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                {
                    Color c = image.GetPixel(x, y);
                    // Rows are stored bottom-up, and bit 0x80 is the leftmost pixel of a byte.
                    int i = (h - 1 - y) * stride + x / 8, bit = 0x80 >> (x % 8);
                    // Any non-zero alpha makes the pixel opaque; it is then white (palette index
                    // 1) when R+G+B exceeds 381, else black (index 0).
                    if (c.A != 0) and[i] &= (byte)~bit;
                    if (c.A != 0 && c.R + c.G + c.B > 3 * 127) xor[i] |= (byte)bit;
                }
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
            // The icon directory (reserved, type 2 = cursor, one image) comes first, then its
            // entry: size, two colours, hot spot, data length and data offset 22 (6 + 16 header
            // bytes).
            bw.Write((short)0); bw.Write((short)2); bw.Write((short)1);
            bw.Write((byte)w); bw.Write((byte)h); bw.Write((byte)2); bw.Write((byte)0);
            bw.Write((short)hotspot); bw.Write((short)hotspot);
            bw.Write(40 + 8 + 2 * xor.Length); bw.Write(22);
            // The bitmap header has doubled height for the stacked XOR and AND masks and 1 bit per
            // pixel, and is followed by a black and white palette.
            bw.Write(40); bw.Write(w); bw.Write(2 * h); bw.Write((short)1); bw.Write((short)1);
            bw.Write(0); bw.Write(2 * xor.Length); bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0);
            bw.Write(0); bw.Write(0x00FFFFFF);
            bw.Write(xor); bw.Write(and);
            bw.Flush();
            ms.Position = 0;
            return ms;
        }
    }
}
