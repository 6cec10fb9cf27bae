/*
 * Tests for UmbraImageLib. Each test draws one rectangle or line in white or black, turns the
 * picture into an RLEBitmap by thresholding, and then checks the area and chosen pixels after a
 * threshold, erode, dilate, corner or line step. The last test reads the detector's private
 * "_lines" list through SquadManagerStart.field.
 */
using System.Drawing;
using System.Drawing.Imaging;
using UmbraImageLib;
using Xunit;

namespace Tests
{
    public class UmbraImageLibTests
    {
        /// <summary>
        /// A 60 by 50 picture holding one shape. A filled rect covers x to x+width-1, so
        /// (10,5,10,10) fills x 10..19 and y 5..14. An outline with the 1-pixel pen also reaches
        /// x+width and y+height, so (10,10,30,20) spans x 10..40 and y 10..30.
        /// </summary>
        static Bitmap draw(Color back, Color fore, Rectangle rect, bool outline)
        {
            Bitmap b = new Bitmap(60, 50, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(back);
                if (outline)
                    g.DrawRectangle(new Pen(fore, 1), rect);
                else
                    g.FillRectangle(new SolidBrush(fore), rect);
            }
            return b;
        }

        [Fact]
        public void ThresholdKeepsTheBrightOrTheDarkShape()
        {
            RLEBitmap light = RLEBitmap.fromThreshold(draw(Color.Black, Color.White, new Rectangle(10, 5, 10, 10), false), false);
            Assert.Equal(100, light.Area);
            Assert.True(light.getPixel(10, 5) && light.getPixel(19, 14));
            // These are the first pixels outside the square, to the left and to the right.
            Assert.False(light.getPixel(9, 5) || light.getPixel(20, 14));
            // a dark shape on a light background is the foreground when flipped
            RLEBitmap dark = RLEBitmap.fromThreshold(draw(Color.White, Color.Black, new Rectangle(10, 5, 10, 10), false), true);
            Assert.Equal(100, dark.Area);
            Assert.True(dark.getPixel(15, 10));
            // Unflipped, the white background is the foreground: 60*50 - 100 = 2900.
            Assert.Equal(60 * 50 - 100, RLEBitmap.fromThreshold(draw(Color.White, Color.Black, new Rectangle(10, 5, 10, 10), false), false).Area);
        }

        [Fact]
        public void ErodeAndDilateShrinkAndGrowBySize()
        {
            RLEBitmap square = RLEBitmap.fromThreshold(draw(Color.Black, Color.White, new Rectangle(10, 5, 10, 10), false), false);
            RLEBitmap eroded = (RLEBitmap)square.Clone();
            eroded.erode(3);
            // 64 is 8 by 8, so erode(3) takes one pixel off each side and leaves x 11..18, y
            // 6..13.
            Assert.Equal(64, eroded.Area);
            Assert.False(eroded.getPixel(10, 5));
            Assert.True(eroded.getPixel(11, 6));
            square.dilate(3);
            // the element is round: the grown square keeps its corners empty
            Assert.Equal(140, square.Area);
            Assert.True(square.getPixel(9, 5) && square.getPixel(20, 14));
            Assert.False(square.getPixel(9, 4));
        }

        [Fact]
        public void CornersOfARectangleAreFound()
        {
            RLEBitmap map = RLEBitmap.fromThreshold(draw(Color.Black, Color.White, new Rectangle(10, 10, 30, 20), false), false);
            map.detectCorners();
            // the four corner pixels of the area, the bottom ones at the image's last foreground row too
            Assert.Equal(4, map.Area);
            foreach (Point corner in new[] { new Point(10, 10), new Point(39, 10), new Point(10, 29), new Point(39, 29) })
                Assert.True(map.getPixel(corner.X, corner.Y));
        }

        [Fact]
        public void LineDetectorFindsTheSidesOfARectangle()
        {
            LineDetector detector = new LineDetector(RLEBitmap.fromThreshold(draw(Color.Black, Color.White, new Rectangle(10, 10, 30, 20), true), false));
            detector.detectLines();
            Bitmap lines = detector.toBitmap();
            // Points on the four outline sides must be lit.
            foreach (Point p in new[] { new Point(25, 10), new Point(25, 30), new Point(10, 20), new Point(40, 20), new Point(10, 12), new Point(40, 28) })
                Assert.NotEqual(Color.Black.ToArgb(), lines.GetPixel(p.X, p.Y).ToArgb());
            // The interior, the background and the pixels one step inside the outline must stay
            // black.
            foreach (Point p in new[] { new Point(25, 20), new Point(5, 5), new Point(11, 20), new Point(25, 11) })
                Assert.Equal(Color.Black.ToArgb(), lines.GetPixel(p.X, p.Y).ToArgb());
            // a steep line from a pen wider than a pixel has 2-pixel runs that overlap row to row: still one line
            Bitmap b = new Bitmap(80, 80, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(b))
                g.DrawLine(new Pen(Color.White, 1.5f), 10, 70, 50, 10);
            LineDetector sloped = new LineDetector(RLEBitmap.fromThreshold(b, false));
            sloped.detectLines();
            // Exactly one line must be found.
            Assert.Single(SquadManagerStart.field<System.Collections.ArrayList>(sloped, "_lines"));
        }
    }
}
