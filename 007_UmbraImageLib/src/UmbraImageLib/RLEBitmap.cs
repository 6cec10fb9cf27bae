using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace UmbraImageLib
{
    /// <summary>
    /// A binary image held as horizontal foreground runs. getPixel, the set operations and _invert
    /// expect _runs ordered by row, and by starting cell within a row, with no overlap inside a
    /// row. fromThreshold produces that order and _cleanUp restores it.
    /// </summary>
    public class RLEBitmap : ICloneable
    {
        /// <summary>
        /// fasst den RLE-kompremierten Pixelstrom zusammen.
        /// Ein Lauf ist ein durchgehender horizontaler Streifen mit Vordergrund.
        /// </summary>
        internal RLERun[] _runs;
        /// <summary>
        /// Set only for 8bpp indexed images and maps a palette index to its brightness. Indices
        /// beyond the palette's length stay 0.
        /// </summary>
        private byte[] _internalPalette;
        private int _width;
        private int _height;

        public RLEBitmap(int width, int height)
        {
            _width = width;
            _height = height;
            _runs = new RLERun[0];
        }

        /// <summary>
        /// Brightness 0..255 of the pixel at p, from the 0.299/0.587/0.114 luma weights over the B,
        /// G, R byte order GDI+ keeps in memory. Non-premultiplied ARGB is scaled by alpha, so
        /// white at alpha 128 gives 255 * 128 / 256 = 127. PArgb colours are already premultiplied
        /// and are used as they are.
        /// </summary>
        private unsafe static byte getPixel(byte* p, Bitmap i, RLEBitmap r)
        {
            switch (i.PixelFormat)
            {
                case PixelFormat.Format32bppArgb:
                    return (byte)((*(p + 2) * 0.299 + *(p + 1) * 0.587 + *(p + 0) * 0.114) * (*(p + 3)) / 256.0);
                case PixelFormat.Format24bppRgb:
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppPArgb:
                    return (byte)(*(p + 2) * 0.299 + *(p + 1) * 0.587 + *(p + 0) * 0.114);
                case PixelFormat.Format16bppGrayScale:
                    // The 16-bit little-endian value is scaled to 0..255: 65535 gives 254.996 +
                    // 0.5, which truncates to 255.
                    return (byte)(((*(p + 1) << 8) + *(p + 0)) / 65536.0 * 255 + 0.5);
                case PixelFormat.Format8bppIndexed:
                    return r._internalPalette[*p];
                default:
                    throw new NotSupportedException("Soweit werden nur 8Bit, 16Bit, 24Bit und 32Bit Bilder unterstützt.");
            }
        }

        /// <summary>
        /// Two passes over the locked pixels. The first takes the mean brightness as the threshold;
        /// the second records runs of pixels on the foreground side of it. Formats not listed below
        /// throw before any pixel is read.
        /// </summary>
        public unsafe static RLEBitmap fromThreshold(Bitmap img, bool flipToDark)
        {
            RLEBitmap re = new RLEBitmap(img.Width, img.Height);
            BitmapData data = img.LockBits(new Rectangle(0,0,img.Width,img.Height), ImageLockMode.ReadWrite, img.PixelFormat);
            int stride = data.Stride;
            IntPtr Scan0 = data.Scan0;
            int pixelsize = 3;
            switch (img.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    pixelsize = 3; break;
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppRgb:
                    pixelsize = 4; break;
                case PixelFormat.Format16bppGrayScale:
                    pixelsize = 2; break;
                case PixelFormat.Format8bppIndexed:
                    pixelsize = 1;
                    //change palette to brightness values instead of color values
                    re._internalPalette = new byte[256];
                    for (int i = 0; i < 256 && i < img.Palette.Entries.Length; i++)
                    {
                        Color c = img.Palette.Entries[i];
                        re._internalPalette[i] = (byte)(c.R * 0.299 + c.G * 0.587 + c.B * 0.114);
                    }
                    break;
                default:
                    throw new NotSupportedException("Soweit werden nur 8Bit, 16Bit, 24Bit und 32Bit Bilder unterstützt.");
            }
            byte* p = (byte*)Scan0;
            // Padding bytes at the end of each row. A 5-pixel 24bpp row uses 15 bytes but its
            // stride is 16, leaving 1 to skip.
            int nOffset = stride - img.Width * pixelsize;

            // calculate average
            ulong average = 0;
            // The ulong sum cannot overflow; 255 per pixel would pass the int range at about 8.4
            // million pixels.
            for (int y = 0; y < img.Height; y++)
            {
                for (int x = 0; x < img.Width; x++)
                {
                    byte brightness = getPixel(p, img, re);
                    average += (byte)(brightness);
                    p += pixelsize;
                }
                p += nOffset;
            }
            // Integer division floors the mean. An image with zero pixels divides by zero here.
            byte threshold = (byte)(average / (ulong)(img.Height * img.Width));
            // Dark pixels become foreground only when the mean is above 127, that is, on a mostly
            // bright image. Otherwise flipToDark is dropped and bright pixels stay foreground.
            if (flipToDark && threshold <= 127)
            {
                // let's assume we haven't direct hit with threshold==127
                // and the line is dark and not light.
                flipToDark = false;
            }

            p = (byte*)Scan0;
            //construct runs
            RLERun currentRun = null;
            for (int y = 0; y < img.Height; y++)
            {
                for (int x = 0; x < img.Width; x++)
                {
                    byte brightness = getPixel(p, img, re);
                    // Pixels equal to the threshold count as background, or as foreground when
                    // flipped.
                    bool write = brightness > threshold;
                    if (flipToDark) write = !write;
                    if (write)
                    {
                        // A run opens at the first foreground pixel after background, and its
                        // endingCell follows each further foreground pixel.
                        if (currentRun == null)
                        {
                            currentRun = new RLERun();
                            currentRun.row = y;
                            currentRun.startingCell = x;
                            //ARRAY SIZE INCREMENT
                            Array.Resize(ref re._runs, re._runs.Length + 1);
                            re._runs[re._runs.Length - 1] = currentRun;
                        }
                        currentRun.endingCell = x;
                    }
                    else
                        currentRun = null;
                    p+=pixelsize;
                }
                // Runs never carry over into the next row.
                currentRun = null;
                p += nOffset;
            }
            img.UnlockBits(data);
            return re;
        }

        /// <summary>
        /// converts this BitArray to an Graphics Bitmap
        /// </summary>
        /// <returns>Graphics Bitmap, white lines on black background</returns>
        public unsafe Bitmap toBitmap()
        {
            Bitmap re = new Bitmap(_width, _height, PixelFormat.Format24bppRgb);
            BitmapData data = re.LockBits(new Rectangle(0, 0, _width, _height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int stride = data.Stride;
            IntPtr Scan0 = data.Scan0;
            int pixelsize = 3;
            byte* p = (byte*)Scan0.ToPointer();
            int nOffset = stride - _width * pixelsize;

            for (int y = 0; y < _height; y++)
            {
                for (int x = 0; x < _width; x++)
                {
                    *(p + 2) = *(p + 1) = *(p + 0) = (byte)0;
                    p+=pixelsize;
                }
                p += nOffset;
            }
            p = (byte*)Scan0.ToPointer();
            foreach (RLERun r in _runs)
            {
                int y = r.row;
                for (int x = r.startingCell; x <= r.endingCell; x++)
                {
                    // The offset is not bounds-checked, so every run must lie inside _width and
                    // _height, as _cleanUp clips them.
                    int offset = stride * y + x * pixelsize;
                    *(p + offset + 2) = *(p + offset + 1) = *(p + offset + 0) = (byte)255;
                }
            }
            re.UnlockBits(data);
            return re;
        }

        /// <summary>
        /// converts this BitArray to an graphics bitmap
        /// same format as baseImage, all foreground values are replaced by foregroundColor
        /// </summary>
        /// <param name="baseImage">base image with same size as this image. foreground values will be replaced!</param>
        /// <param name="foregroundColor">color of the foreground</param>
        /// <returns>merged image</returns>
        public unsafe Bitmap overlayBitmap(Bitmap baseImage, Color foregroundColor)
        {
            if (baseImage.Height != this.Height || baseImage.Width != this.Width)
                throw new ArgumentException("baseImage must have the same size!", "baseImage");
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            // Cloning to 24bpp fixes the layout at 3 bytes per pixel whatever the base image's
            // format, and the x * 3 offset below relies on that.
            Bitmap result = baseImage.Clone(rect,PixelFormat.Format24bppRgb);
            BitmapData data = result.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int stride = data.Stride;
            IntPtr Scan0 = data.Scan0;
            byte* p = (byte*)Scan0.ToPointer();

            foreach (RLERun row in _runs)
            {
                int y = row.row;
                for (int x = row.startingCell; x <= row.endingCell; x++)
                {
                    int offset = stride * y + x * 3;
                    p[offset + 2] = foregroundColor.R;
                    p[offset + 1] = foregroundColor.G;
                    p[offset + 0] = foregroundColor.B;
                }
            }

            result.UnlockBits(data);
            return result;
        }

        /// <summary>
        /// converts this RLEBitmap to an graphic bitmap with alpha channel
        /// </summary>
        /// <param name="foreground">brush for foreground</param>
        /// <returns>image, where image foreground has alpha value 255 and background has alpha value 0.</returns>
        public Bitmap toMask(Brush foreground)
        {
            Bitmap result = new Bitmap(_width, _height, PixelFormat.Format32bppPArgb);
            using (Graphics graph = Graphics.FromImage(result))
            {
                graph.Clear(Color.Transparent);
                foreach (RLERun r in _runs)
                {
                    graph.FillRectangle(foreground, r.startingCell, r.row, r.Length, 1);
                }
            }
            return result;        
        }

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }


        public int Height
        {
            get { return _height;}
            set { _height = value;}
        }

        /// <summary>
        /// gets the amount of pixels in the foreground.
        /// </summary>
        public int Area
        {
            get
            {
                int area = 0;
                foreach (RLERun r in _runs)
                    area += r.Length;
                return area;
            }
            
        }

        /// <summary>
        /// clones this RLEBitmap
        /// </summary>
        /// <returns>clone of RLEBitmap</returns>
        public Object Clone()
        {
            // Deep copy. Run objects are mutable, and _cleanUp and _dilate change their fields in
            // place, so sharing them would let one bitmap alter the other.
            RLEBitmap clone = new RLEBitmap(_width, _height);
            clone._runs = new RLERun[_runs.Length];
            for (int i = 0; i < _runs.Length; i++)
            {
                RLERun run = new RLERun();
                run.row = _runs[i].row;
                run.startingCell = _runs[i].startingCell;
                run.endingCell = _runs[i].endingCell;
                clone._runs[i] = run;
            }
            return clone;
        }

        /// <summary>
        /// gets the current pixel value on position x,y
        /// </summary>
        /// <param name="x">x coordinate. 0 is at the left.</param>
        /// <param name="y">y coordinate. 0 is at the top.</param>
        /// <returns>true for foreground, false for background</returns>
        public bool getPixel(int x, int y)
        {
            // Linear scan. Stopping at the first run below row y depends on the row order of
            // _runs.
            foreach (RLERun r in _runs)
            {
                if (r.row == y && r.startingCell <= x && r.endingCell >= x)
                    return true;
                else if (r.row > y)
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Executes the morphological operation dilation.
        /// position of the dilation element is included into the draw area.
        /// </summary>
        /// <param name="size">size of the dilation element. Must be an odd number >= 3</param>
        public void dilate(int size)
        {
            RLEBitmap._dilate(ref _runs, size, _width, _height);
        }
        /// <summary>
        /// Executes the morphological operation erosion.
        /// </summary>
        /// <param name="size">size of the erosion element. Must be an odd number >= 3</param>
        public void erode(int size)
        {
            RLEBitmap._erode(ref _runs, size, _width, _height);
        }

        /// <summary>
        /// Executes the morphological operation opening.
        /// </summary>
        /// <param name="size">size of the opening element. Must be an odd number >= 3</param>
        public void opening(int size)
        {
            // Erosion must come first for an opening; swapping the two calls gives a closing.
            _erode(ref _runs, size, _width, _height);
            _dilate(ref _runs, size, _width, _height);
        }

        /// <summary>
        /// Executes the morphological operation closing.
        /// </summary>
        /// <param name="size">size of the closing element. Must be an odd number >= 3</param>
        public void closing(int size)
        {
            // Dilation first fills background gaps smaller than the element before erosion shrinks
            // the shapes back.
            _dilate(ref _runs, size, _width, _height);
            _erode(ref _runs, size, _width, _height);
        }
               
        /// <summary>
        /// invert all pixels in this RLEBitmap.
        /// </summary>
        public void invert()
        {
            _invert(ref _runs, _width, _height);
        }

        /// <summary>
        /// Removes all "pure" lines from this RLEBitmap
        /// </summary>
        public void detectBorders()
        {
            _detectBorders(ref _runs, _width, _height, true, true);
        }

        public void detectHorizontalBorders()
        {
            _detectBorders(ref _runs, _width, _height, true, false);
        }

        public void detectVerticalBorders()
        {
            _detectBorders(ref _runs, _width, _height, false, true);
        }

        public void detectCorners()
        {
            // The clone is taken before this bitmap changes, so both border passes start from the
            // same image. Each set of borders is widened by one pixel, the intersection keeps only
            // places where horizontal and vertical borders meet, and erode(3) narrows the result
            // again.
            RLEBitmap vBorders = (RLEBitmap)Clone();
            detectHorizontalBorders();
            dilate(3);
            vBorders.detectVerticalBorders();
            vBorders.dilate(3);
            this.intersection(vBorders);
            this.erode(3);
        }

        /// <summary>
        /// Gets this RLEBitmap overlapping another RLEBitmap.
        /// Both images must have the same size.
        /// </summary>
        /// <param name="A">image 1</param>
        /// <param name="B">Image 2</param>
        /// <returns>overlap of both images</returns>
        public static RLEBitmap operator &(RLEBitmap A, RLEBitmap B)
        {
            // & and * are interchangeable; both intersect a copy of A with B.
            RLEBitmap result = (RLEBitmap)A.Clone();
            result.intersection(B);
            return result;
        }

        /// <summary>
        /// Gets this RLEBitmap overlapping another RLEBitmap.
        /// Both images must have the same size.
        /// </summary>
        /// <param name="A">image 1</param>
        /// <param name="B">Image 2</param>
        /// <returns>overlap of both images</returns>
        public static RLEBitmap operator *(RLEBitmap A, RLEBitmap B)
        {
            RLEBitmap result = (RLEBitmap)A.Clone();
            result.intersection(B);
            return result;
        }

        /// <summary>
        /// Makes this RLEBitmap overlapping another RLEBitmap.
        /// Both images must have the same size.
        /// </summary>
        /// <param name="B">image overlapping this image</param>
        public void intersection(RLEBitmap B)
        {
            if (B.Width != this.Width || B.Height != this.Height)
                throw new ArgumentException("Both images must have the same size!", "B");
            _intersection(ref _runs, B._runs, _width, _height);
        }

        /// <summary>
        /// Gets the overlappings of both given images
        /// </summary>
        /// <param name="A">base image</param>
        /// <param name="B">overlapping image</param>
        /// <returns>Bitmap, the resulting image</returns>
        public static RLEBitmap operator |(RLEBitmap A, RLEBitmap B)
        {
            // | and + are interchangeable; both unite a copy of A with B.
            RLEBitmap result = (RLEBitmap)A.Clone();
            result.union(B);
            return result;
        }

        /// <summary>
        /// Gets the overlappings of both given images
        /// </summary>
        /// <param name="A">base image</param>
        /// <param name="B">overlapping image</param>
        /// <returns>Bitmap, the resulting image</returns>
        public static RLEBitmap operator +(RLEBitmap A, RLEBitmap B)
        {
            RLEBitmap result = (RLEBitmap)A.Clone();
            result.union(B);
            return result;
        }

        /// <summary>
        /// Overlaps this RLEBitmap with another RLEBitmap.
        /// </summary>
        /// <param name="B">image overlapping this image</param>
        public void union(RLEBitmap B)
        {
            if (B.Width != this.Width || B.Height != this.Height)
                throw new ArgumentException("Both images must have the same size!", "B");
            // B is cloned because _cleanUp clips and merges the combined runs in place, which
            // would otherwise change B's run objects.
            _union(ref _runs, ((RLEBitmap)B.Clone())._runs, _width, _height);
        }

        public RLERun[] Runs
        {
            get { return _runs; }
            private set { _runs = value; }
        }

        #region intern methods
        /// <summary>
        /// Intersection of two RLEBitmaps
        /// </summary>
        /// <param name="runs">Bitmap containing a list of runs</param>
        /// <param name="bRuns">Composing this image</param>
        /// <param name="width">width of the RLEBitmap</param>
        /// <param name="height">height of the RLEBitmap</param>
        /// <returns>resulting runs after intersecting the images</returns>
        private void _intersection(ref RLERun[] runs, RLERun[] bRuns, int width, int height)
        {
            // A merge walk in which n only moves forward through bRuns, so both lists must be
            // ordered by row and starting cell. In one row, this [2..8] with B [0..3] and [5..10]
            // gives [2..3] and [5..8].
            RLERun[] origRun = (RLERun[])runs.Clone();
            Array.Resize(ref runs, 0);

            int n = 0;
            foreach (RLERun currentRun in origRun)
            {
                while (n < bRuns.Length && bRuns[n].row < currentRun.row)
                    n++;
                while (n < bRuns.Length && bRuns[n].row == currentRun.row && bRuns[n].endingCell < currentRun.startingCell)
                    n++;
                while (n < bRuns.Length && bRuns[n].row == currentRun.row && bRuns[n].endingCell >= currentRun.startingCell && bRuns[n].startingCell <= currentRun.endingCell)
                {
                    RLERun newCurrentRun = new RLERun();
                    newCurrentRun.row = currentRun.row;
                    newCurrentRun.startingCell = Math.Max(currentRun.startingCell, bRuns[n].startingCell);
                    newCurrentRun.endingCell = Math.Min(currentRun.endingCell, bRuns[n].endingCell);
                    Array.Resize(ref runs, runs.Length + 1);
                    runs[runs.Length - 1] = newCurrentRun;
                    // A B run reaching past the current run may also overlap the next run of the
                    // row, so n is left on it.
                    if (bRuns[n].endingCell > currentRun.endingCell)
                        break;
                    n++;
                }
                // Once bRuns is used up nothing further can overlap.
                if (n >= bRuns.Length)
                    break;
            }
            _cleanUp(ref runs, width, height);
        }

        /// <summary>
        /// Union of two RLEBitmaps
        /// </summary>
        /// <param name="runs">Bitmap containing a list of runs</param>
        /// <param name="bRuns">Composing this image</param>
        /// <param name="width">width of the RLEBitmap</param>
        /// <param name="height">height of the RLEBitmap</param>
        /// <returns>resulting runs after overlapping the images</returns>
        private void _union(ref RLERun[] runs, RLERun[] bRuns, int width, int height)
        {
            // Only concatenates. _cleanUp then sorts and merges, so [0..5] and [3..9] in one row
            // end up as [0..9].
            int offs = runs.Length;
            Array.Resize(ref runs, offs + bRuns.Length);
            bRuns.CopyTo(runs, offs);
            _cleanUp(ref runs, width, height);
        }

        /// <summary>
        /// Executes the morphological operation erosion.
        /// </summary>
        /// <param name="runs">Bitmap containing a list of runs</param>
        /// <param name="size">size of the erosion element. Must be an odd number >= 3</param>
        /// <returns>image composed of the resulting runs</returns>
        private static void _erode(ref RLERun[] runs, int size, int width, int height)
        {
            // Erosion as the complement of dilating the background. Pixels outside the image are
            // never background here, so shapes touching the border are not eroded from that side.
            _invert(ref runs, width, height);
            _dilate(ref runs, size, width, height);
            _invert(ref runs, width, height);
        }

        /// <summary>
        /// Executes the morphological operation dilation.
        /// position of the dilation element is included into the draw area.
        /// </summary>
        /// <param name="runs">Bitmap containing a list of runs</param>
        /// <param name="size">size of the dilation element. Must be an odd number >= 3</param>
        /// <returns>image composed of the resulting runs</returns>
        private static void _dilate(ref RLERun[] runs, int size, int width, int height)
        {
            if (size < 3 || (size % 2 == 0) )
                throw new ArgumentException("Size of the structuring element must be odd and >= 3", "size");
            // Half width of the element: size 5 gives 2.
            int miniOffset = (size - 1) / 2;
            RLERun[] origRun = (RLERun[])runs.Clone();
            Array.Resize(ref runs, 0);
            
            //walk line for line
            int n = 0;
            foreach (RLERun currentRun in origRun)
            {
                // The search starts at the first output run no more than miniOffset rows above the
                // current run, continuing from the last position found.
                for (int i = n; i < runs.Length; i++)
                {
                    if (runs[i].row >= currentRun.row - miniOffset)
                    {
                        n = i;
                        break;
                    }
                }
                int m = n;
                // The element is a diamond: row offset d widens the run by miniOffset - |d|. Size
                // 5 turns run [10..12] in row 7 into row 5 [10..12], row 6 [9..13], row 7 [8..14],
                // row 8 [9..13] and row 9 [10..12].
                for (int d = -1 * miniOffset; d <= miniOffset; d++)
                {
                    RLERun newRun = new RLERun();
                    newRun.row = currentRun.row + d;
                    newRun.startingCell = currentRun.startingCell - (miniOffset - Math.Abs(d));
                    newRun.endingCell = currentRun.endingCell + (miniOffset - Math.Abs(d));

                    bool found = false;
                    // Grows the first overlapping run of the same row; otherwise the new run is
                    // appended out of order. Rows or cells outside the image and any remaining
                    // overlaps are left to the final _cleanUp.
                    for (int i = m; i < runs.Length; i++)
                    {
                        if (runs[i].row > newRun.row)
                        {
                            m = i;
                            break;
                        }
                        else if (runs[i].row == newRun.row && runs[i].startingCell <= newRun.endingCell && runs[i].endingCell >= newRun.startingCell)
                        {
                            found = true;
                            runs[i].startingCell = Math.Min(runs[i].startingCell, newRun.startingCell);
                            runs[i].endingCell = Math.Max(runs[i].endingCell, newRun.endingCell);
                            break;
                        }
                    }
                    if (!found)
                    {
                        Array.Resize(ref runs, runs.Length + 1);
                        runs[runs.Length - 1] = newRun;
                    }
                }
            }
            _cleanUp(ref runs, width, height);
        }

        /// <summary>
        /// Give this method a set of RLERuns; they are sorted, clipped to the image and overlapping runs are merged
        /// </summary>
        /// <param name="runs">set of sorted runs</param>
        /// <param name="width">width of the RLEBitmap</param>
        /// <param name="height">height of the RLEBitmap</param>
        private static void _cleanUp(ref RLERun[] runs, int width, int height)
        {
            // Sorts, drops runs whose row lies outside 0..height-1, clips cells to 0..width-1, and
            // merges runs of a row that overlap or touch. Surviving RLERun objects are changed in
            // place, not copied.
            Array.Sort(runs);
            RLERun[] origRun = (RLERun[])runs.Clone();
            Array.Resize(ref runs, 0);

            int lastRow = -1;

            //walk line for line
            foreach (RLERun currentRun in origRun)
            {
                // clip runs to screen region
                if (currentRun.row >= 0 && currentRun.row < height)
                {
                    if (currentRun.startingCell < 0)
                        currentRun.startingCell = 0;
                    if (currentRun.endingCell >= width)
                        currentRun.endingCell = width - 1;
                    if (lastRow != currentRun.row)
                    {
                        Array.Resize(ref runs, runs.Length + 1);
                        runs[runs.Length - 1] = currentRun;
                    }
                    else
                    {
                        RLERun lastRun = runs[runs.Length - 1];
                        // The + 1 also joins runs that only touch: [0..3] and [4..6] become
                        // [0..6].
                        if (lastRun.row == currentRun.row && lastRun.endingCell + 1 >= currentRun.startingCell)
                            lastRun.endingCell = Math.Max( lastRun.endingCell, currentRun.endingCell );
                        else
                        {
                            Array.Resize(ref runs, runs.Length + 1);
                            runs[runs.Length - 1] = currentRun;
                        }
                    }
                    lastRow = currentRun.row;
                }
            }
        }

		/// <summary>
		/// convert a BitArray into its negative
        /// Foreground is background and reverse
		/// </summary>
        /// <param name="runs">Bitmap containing a list of runs</param>
        /// <param name="width">width of the RLEBitmap</param>
        /// <param name="height">height of the RLEBitmap</param>
        /// <returns>image composed of the resulting runs</returns>
		private static void _invert(ref RLERun[] runs, int width, int height)
		{
			// Emits each row's background as runs: the gap from x + 1 to every run's start, the
			// stretch from the last run's end to width - 1, and full rows where a row has no runs.
			// Width 10 with runs [2..4] and [7..9] gives [0..1] and [5..6]. Runs of a row must
			// neither overlap nor touch, or a gap run ends before it starts.
			RLERun[] origRun = (RLERun[])runs.Clone();
			Array.Resize(ref runs, 0);

			// walk line for line
			int y = -1;
			int x = -1;
			foreach (RLERun r in origRun)
			{
				if (r.row != y)
				{
					//line has ended
                    try
                    {
                        if (y >= 0 && x < width - 1)
                        {
                            RLERun newrun = new RLERun();
                            newrun.row = y;
                            newrun.startingCell = x + 1; // -1 => 0
                            newrun.endingCell = width - 1; // Line end
                            Array.Resize(ref runs, runs.Length + 1);
                            runs[runs.Length - 1] = newrun;
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {//runs[-1] for empty image. Don't clean up.
                    }
				}
				// Rows between the previous run's row and this one hold no runs and become
				// full-width background.
				if (r.row > y + 1)
				{
					// black lines
					while (y + 1 < r.row)
					{
						y++;
						RLERun newrun = new RLERun();
						newrun.row = y;
						newrun.startingCell = 0;
						newrun.endingCell = width - 1;
						Array.Resize(ref runs, runs.Length + 1);
						runs[runs.Length - 1] = newrun;
					}
				}
				// x is the last foreground cell of the current row, or -1 before that row's first
				// run.
				if (y != r.row)
				{
					y = r.row;
					x = -1;
				}
				if (r.startingCell > 0)
				{
					RLERun newrun = new RLERun();
					newrun.row = y;
					newrun.startingCell = x + 1;
					newrun.endingCell = r.startingCell - 1;
					Array.Resize(ref runs, runs.Length + 1);
					runs[runs.Length - 1] = newrun;
				}
				x = r.endingCell;
			}

            {
                //LAST RUN - must check if row is not complete
                try
                {
                    // For empty input y is still -1, so no tail is written and the loop below
                    // fills every row from 0 to height - 1.
                    if (y >= 0 && x < width - 1)
                    {
                        RLERun newrun = new RLERun();
                        newrun.row = y;
                        newrun.startingCell = x + 1; // -1 => 0
                        newrun.endingCell = width - 1; // Line end
                        Array.Resize(ref runs, runs.Length + 1);
                        runs[runs.Length - 1] = newrun;
                    }
                }
                catch (IndexOutOfRangeException)
                {//runs[-1] for empty image. Don't clean up.
                }
                {
                    // black lines in the end
                    while (y < height - 1)
                    {
                        y++;
                        RLERun newrun = new RLERun();
                        newrun.row = y;
                        newrun.startingCell = 0;
                        newrun.endingCell = width - 1;
                        Array.Resize(ref runs, runs.Length + 1);
                        runs[runs.Length - 1] = newrun;
                    }
                }
            }
		}

        /// <summary>
        /// Tries to detect borders in an RLEBitmap
        /// </summary>
        /// <param name="runs">Bitmap containing a list of runs</param>
        /// <param name="width">width of the RLEBitmap</param>
        /// <param name="height">height of the RLEBitmap</param>
        /// <param name="horizontal">remove horizontal lines</param>
        /// <param name="vertical">detect and delete vertical lines</param>
        /// <returns>new detected border image</returns>
        private static void _detectBorders(ref RLERun[] runs, int width, int height, bool horizontal, bool vertical)
        {
            // Replaces the runs with border pixels. With vertical set, each run's first and last
            // cell are kept. With horizontal set, every cell with no foreground directly above or
            // below it is kept. With both flags, a filled block over rows 2..4 and columns 3..7
            // leaves rows 2 and 4 whole and only columns 3 and 7 of row 3. Marks are collected
            // unordered and may overlap; _cleanUp sorts and merges them.
            RLERun[] origRuns = (RLERun[])runs.Clone();
            Array.Resize(ref runs, 0);

            int n = 0;
            foreach (RLERun curRun in origRuns)
            {
                // Moves n to the first run in or after the row above. Rows in origRuns only
                // increase, so the search resumes where the previous one stopped.
                for (int i = n; i < origRuns.Length; i++)
                {
                    if (origRuns[i].row >= curRun.row - 1)
                    {
                        n = i;
                        break;
                    }
                }
                // prevCell is the rightmost cell of curRun already known to be covered or marked;
                // cells after it up to endingCell are still open.
                int prevCell = curRun.startingCell - 1;
                int m = n;
                for (; m < origRuns.Length; m++)
                {
                    if (origRuns[m].row >= curRun.row - 1) //prev row
                    {
                        // The row above is used up, so the rest of curRun has nothing above it.
                        // curRun itself lies in the scanned range, so this loop always ends by a
                        // break.
                        if (origRuns[m].row > curRun.row - 1)
                        {
                            if (!horizontal)
                                break;
                            //pure horizontal strip - belongs to border runs (before curRow)
                            RLERun whatsOnLeft = new RLERun();
                            whatsOnLeft.row = curRun.row;
                            whatsOnLeft.startingCell = prevCell + 1;
                            whatsOnLeft.endingCell = curRun.endingCell;
                            Array.Resize(ref runs, runs.Length + 1);
                            runs[runs.Length - 1] = whatsOnLeft;
                            break;
                        }
                        else
                        {
                            //row in question
                            RLERun prevRun = origRuns[m];
                            // A gap in the row above, clipped to curRun's end.
                            if (prevRun.startingCell > prevCell + 1)
                            {
                                // there should be something before the current run but isn't
                                if (horizontal)
                                {
                                    RLERun hMark = new RLERun();
                                    hMark.row = curRun.row;
                                    hMark.startingCell = prevCell + 1;
                                    hMark.endingCell = Math.Min(prevRun.startingCell - 1, curRun.endingCell);
                                    Array.Resize(ref runs, runs.Length + 1);
                                    runs[runs.Length - 1] = hMark;
                                }
                            }
                            prevCell = Math.Max(prevCell, prevRun.endingCell);
                            if (prevCell >= curRun.endingCell)
                                break; // last element is above curRun => all neighbors complete
                        }
                    }
                }

                if (vertical)
                {
                    RLERun left = new RLERun();
                    left.row = curRun.row;
                    left.startingCell = curRun.startingCell;
                    left.endingCell = curRun.startingCell;
                    RLERun right = new RLERun();
                    right.row = curRun.row;
                    right.startingCell = curRun.endingCell;
                    right.endingCell = curRun.endingCell;
                    Array.Resize(ref runs, runs.Length + 2);
                    runs[runs.Length - 2] = left;
                    runs[runs.Length - 1] = right;
                }

                // The scan below continues from m rather than n, since runs before m belong to
                // earlier rows.
                prevCell = curRun.startingCell - 1;
                //next row is below.
                for (; m < origRuns.Length; m++)
                {
                    if (origRuns[m].row >= curRun.row + 1) //next row
                    {
                        if (origRuns[m].row > curRun.row + 1)
                        {
                            if (!horizontal)
                                break;
                            //pure horizontal strip - belongs to border runs (after curRow)
                            RLERun whatsOnLeft = new RLERun();
                            whatsOnLeft.row = curRun.row;
                            whatsOnLeft.startingCell = prevCell + 1;
                            whatsOnLeft.endingCell = curRun.endingCell;
                            Array.Resize(ref runs, runs.Length + 1);
                            runs[runs.Length - 1] = whatsOnLeft;
                            break;
                        }
                        else
                        {
                            //row in question
                            RLERun nextRun = origRuns[m];
                            if (nextRun.startingCell > prevCell + 1)
                            {
                                // there should be something before the current run but isn't
                                if (horizontal)
                                {
                                    RLERun hMark = new RLERun();
                                    hMark.row = curRun.row;
                                    hMark.startingCell = prevCell + 1;
                                    hMark.endingCell = Math.Min(nextRun.startingCell - 1, curRun.endingCell);
                                    Array.Resize(ref runs, runs.Length + 1);
                                    runs[runs.Length - 1] = hMark;
                                }
                            }
                            prevCell = Math.Max(prevCell, nextRun.endingCell);
                            if (prevCell >= curRun.endingCell)
                                break; // last element is below curRun => all neighbors handled
                        }
                    }
                }
                // Running off the end of the list means no later row exists, so the uncovered rest
                // of the run is a bottom border.
                if (m == origRuns.Length && horizontal && prevCell < curRun.endingCell)
                {
                    //nothing below the rest of the run (last rows of the image) - bottom border
                    RLERun bottom = new RLERun();
                    bottom.row = curRun.row;
                    bottom.startingCell = prevCell + 1;
                    bottom.endingCell = curRun.endingCell;
                    Array.Resize(ref runs, runs.Length + 1);
                    runs[runs.Length - 1] = bottom;
                }
            }
            _cleanUp(ref runs, width, height);
        }

        #endregion
    }
}
