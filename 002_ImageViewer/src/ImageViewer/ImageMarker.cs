/*
 * Draws a square image marker centred on a point, picking either the player-view texture or the
 * dmTex texture and clipping the drawing to a stored region. The marker's size is kept in pixels.
 * An optional pixels-per-meter calibration lets callers read or set that size in meters. Changing
 * an existing calibration through Calibration keeps the metric size and recomputes the pixel size,
 * while setCalibrationWithoutRescaling keeps the pixel size instead. Metric sizes throw until a
 * positive calibration is set.
 */
namespace ImageViewer
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public class ImageMarker : Marker
    {
        private Region m_clipRegion;
        private bool m_clipToVis;
        private int m_pixelSize;
        private double m_pixelPerMeter;
        private Image tex;
        private Image dmTex;

        /// <summary>
        /// Without a second texture, both views share one image. The starting pixel size is the
        /// texture's width, the calibration starts unset at zero, and the clip region starts
        /// infinite.
        /// </summary>
        public ImageMarker(Image texture, Image dmTexture = null) : base(Marker.Style.Image, Color.Black, 10)
        {
            this.tex = texture;
            if (dmTexture == null)
            {
                this.dmTex = texture;
            }
            else
            {
                this.dmTex = dmTexture;
            }
            this.m_pixelSize = texture.Width;
            this.m_pixelPerMeter = 0.0;
            this.ClipRegion = new Region();
            this.ClipToVisibleArea = false;
        }

        /// <summary>
        /// The scale argument is ignored, and this path always draws the player-view texture.
        /// </summary>
        public override void Draw(Graphics g, int x, int y, float scale)
        {
            this.Draw(g, x, y, true);
        }

        public void Draw(Graphics g, int x, int y, bool drawPlayerView)
        {
            Image image = this.tex;
            if (!drawPlayerView)
            {
                image = this.dmTex;
            }
            // A null clip region, which can be assigned through ClipRegion, is replaced by an
            // infinite one, so the Intersect below leaves the caller's clip unchanged.
            if (this.m_clipRegion == null)
            {
                this.m_clipRegion = new Region();
                this.m_clipRegion.MakeInfinite();
            }
            // The caller's clip is saved and restored after drawing so the marker's region does
            // not affect later drawing on the same Graphics.
            Region clip = g.Clip;
            g.SetClip(this.m_clipRegion, CombineMode.Intersect);
            // Centring uses integer division: with PixelSize 25 at (100,100), the top-left corner
            // is (88,88) and the image is stretched to 25 by 25.
            g.DrawImage(image, (float) (x - (this.m_pixelSize / 2)), (float) (y - (this.m_pixelSize / 2)), (float) this.m_pixelSize, (float) this.m_pixelSize);
            g.Clip = clip;
        }

        public Image Texture
        {
            get
            {
                return this.tex;
            }
            set
            {
                this.tex = value;
            }
        }

        public Image DmTexture
        {
            get
            {
                return this.dmTex;
            }
            set
            {
                this.dmTex = value;
            }
        }

        public Region ClipRegion
        {
            get
            {
                return this.m_clipRegion;
            }
            set
            {
                this.m_clipRegion = value;
            }
        }

        public bool ClipToVisibleArea
        {
            get
            {
                return this.m_clipToVis;
            }
            set
            {
                this.m_clipToVis = value;
                // Turning clipping off widens the current region to infinite, while turning it on
                // leaves the region as it was.
                if (!this.m_clipToVis)
                {
                    this.ClipRegion.MakeInfinite();
                }
            }
        }

        public int PixelSize
        {
            get
            {
                return this.m_pixelSize;
            }
            set
            {
                this.m_pixelSize = value;
            }
        }

        public double Calibration
        {
            get
            {
                return this.m_pixelPerMeter;
            }
            set
            {
                // The old metric size is captured only if a calibration already exists, and it is
                // reapplied only if the new value is positive. For example, 50 px at 100 px/m is
                // 0.5 m, and setting 200 px/m then gives round(0.5 × 200) = 100 px.
                double d = 0.0;
                if (this.m_pixelPerMeter > 0.0)
                {
                    d = this.MeterSize;
                }
                this.setCalibrationWithoutRescaling(value);
                if ((d > 0.0) && (this.m_pixelPerMeter > 0.0))
                {
                    this.MeterSize = d;
                }
            }
        }

        /// <summary>
        /// Leaves the pixel size as it is, so the metric size changes instead.
        /// </summary>
        public void setCalibrationWithoutRescaling(double value)
        {
            this.m_pixelPerMeter = value;
        }

        public double MeterSize
        {
            get
            {
                // Meters are pixels divided by pixels per meter, and reading or writing in meters
                // needs a positive calibration.
                if (this.m_pixelPerMeter <= 0.0)
                {
                    throw new InvalidOperationException(Messages.CalibrationInformationMustBeSetBeforeUsingMetricSizes);
                }
                return (double) (((double) this.m_pixelSize) / this.m_pixelPerMeter);
            }
            set
            {
                if (this.m_pixelPerMeter <= 0.0)
                {
                    throw new InvalidOperationException(Messages.CalibrationInformationMustBeSetBeforeUsingMetricSizes);
                }
                // Rounds to the nearest whole pixel; for example, 0.33 m at 100 px/m gives 33 px.
                this.m_pixelSize = (int) Math.Round((double) (value * this.m_pixelPerMeter));
            }
        }

        public override Image Pic
        {
            set
            {
            }
        }

        public override string Name
        {
            set
            {
            }
        }
    }
}
