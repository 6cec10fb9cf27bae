/*
 * Draws a zoomable blueprint with fog of war, markers, polygons, a ruler or calibration line and a
 * fading beacon, and turns mouse input into actions chosen by myMouseState. Image points map to
 * the screen through viewOrigin, which puts the centre point in the middle of the client area,
 * scaled by the zoom factor. A control with m_master set is a slave: it reads the image, fog,
 * markers, zoom, centre and decoration from its master, hides markers under the fog and only
 * passes left clicks on as unhandled. Changes are reported through OnContentChange with the screen
 * region to repaint. Reads and swaps of the image and fog go through the image mutex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace ImageViewer
{
	/// <summary>
	/// The second half of the map control: construction, state, coordinates, drawing and mouse handling.
	/// </summary>
	public partial class ImageViewerControl
	{
		/// <summary>A beacon set by a player: where, who, in which colour.</summary>
		public struct BeaconType
		{
			/// <summary>
			/// Image coordinates. drawBeacon converts them with toScreen on every frame, so the
			/// rings follow panning and zooming.
			/// </summary>
			public Point Coord;
			public string Name;
			public Color Col;

			public BeaconType(Point coord, string name, Color col)
			{
				Coord = coord;
				Name = name;
				Col = col;
			}
		}

		/// <summary>
		/// Beacon lifetime in seconds. drawBeacon stops drawing and beaconTimerElapsed may stop the
		/// timer once this much time has passed since the beacon's start.
		/// </summary>
		private const double BeaconSeconds = 4.0;
		private DecorationLevel m_decoration = DecorationLevel.NONE;
		private bool m_metricSystem = true;
		private bool m_scaleMarkersWithZoom;
		private bool m_beaconActive;
		/// <summary>
		/// Last slogan index the timer saw. -1 never equals sloganIndex's 0..5, so the first tick
		/// always repaints.
		/// </summary>
		private int m_slogan = -1;
		/// <summary>
		/// Screen position from the latest press or move. The polygon being drawn ends in a
		/// rubber-band segment to this point.
		/// </summary>
		private Point m_mousePos;
		/// <summary>
		/// Marker centre minus grab point, in image pixels. Adding it while dragging keeps the
		/// marker from jumping onto the cursor.
		/// </summary>
		private Point m_grabOffset;
		/// <summary>
		/// View centre when a left press on empty space began. MouseMove pans relative to it, and
		/// MouseUp compares against it to tell a click from a pan.
		/// </summary>
		private Point m_panCenter;

		public ImageViewerControl()
		{
			m_slaves = new LinkedList<ImageViewerControl>();
			m_ImageMutex = new Mutex();
			// Ticks every 50 ms (about 20 times a second) while started. Decoration starts it, and
			// beaconTimerElapsed stops it once nothing is animating.
			m_beaconTimer = new System.Timers.Timer(50);
			m_beaconTimer.Elapsed += beaconTimerElapsed;
			m_repaintTimer = new Stopwatch();
			m_repaintTimes = new Queue();
			// An empty array, not null, so markerAt, DrawImage and Array.IndexOf work before any
			// marker is added.
			m_positionMarker = new Marker[0];
			m_ZoomFactor = 1.0;
			m_ZoomOnMouseWheel = true;
			m_fowBrushSize = 20;
			m_fowEndAfterStroke = true;
			m_wasRealtime = true;
			m_font = new Font(FontFamily.GenericSansSerif, 8f);
			// ResizeRedraw matters because viewOrigin depends on ClientSize: after a resize every
			// screen position moves.
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
				| ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
			InitializeComponent();
			// Content changes go to forceRepaint. Marker selection events go to
			// markerSelectionChanged, which sets each marker's Selected flag.
			OnContentChange += forceRepaint;
			OnMarkerSelected += markerSelectionChanged;
			ContextMenuStrip = contextMenu;
		}

		#region properties
		/// <summary>the blueprint; a new one gets a new, all hidden fog of war and is centred</summary>
		public Image Image
		{
			// On a slave the image comes from the master, so setting Image on a slave stores a
			// picture that this getter never returns.
			get { return m_master != null ? m_master.Image : m_OriginalImage; }
			set
			{
				// A Bitmap is stored as given. Any other Image is copied into a new Bitmap,
				// because DrawImage reads the field as a Bitmap.
				Bitmap b = value == null ? null : (value as Bitmap ?? new Bitmap(value));
				// Image and fog are swapped together under the mutex, so DrawImage, which reads
				// both under the same lock, never pairs a new image with an old fog.
				lockImage();
				m_OriginalImage = b;
				m_fogOfWar = b == null ? null : new Selection(b.Width, b.Height);
				releaseImage();
				// Setting Center to null recentres on the new image and raises a position change
				// and a full repaint.
				Center = null;
			}
		}

		public Selection FogOfWar
		{
			get { return m_master != null ? m_master.FogOfWar : m_fogOfWar; }
		}

		/// <summary>image point (boxed Point) shown in the middle of the view, null for the middle of the image</summary>
		public ValueType Center
		{
			get { return m_Center; }
			set
			{
				// Must be null or a boxed Point: centerPoint casts it with (Point), so any other
				// boxed value throws there.
				m_Center = value;
				Point c = centerPoint();
				// centerPoint returns the master's centre on a slave, so a slave reports the
				// master's position, not the value just stored.
				raise_OnPositionChange(c.X, c.Y);
				raise_OnContentChange(Everything);
			}
		}

		/// <summary>decoration around the image; a slave shows its master's</summary>
		public DecorationLevel Decoration
		{
			get { return m_master != null ? m_master.Decoration : m_decoration; }
			set
			{
				m_decoration = value;
				// Only ANIMATED starts the timer. Other levels do not stop it here;
				// beaconTimerElapsed stops it when no beacon is active and the level is not
				// ANIMATED.
				if (value == DecorationLevel.ANIMATED)
					m_beaconTimer.Start();
				raise_OnContentChange(Everything);
			}
		}

		/// <summary>ruler in metres (true) or feet</summary>
		public bool MetricSystem
		{
			get { return m_metricSystem; }
			// Unlike the other setters this raises no content change. The distance label already
			// drawn keeps the old unit until something else repaints.
			set { m_metricSystem = value; }
		}

		public bool ScaleMarkersWithZoom
		{
			get { return m_scaleMarkersWithZoom; }
			set
			{
				m_scaleMarkersWithZoom = value;
				raise_OnContentChange(Everything);
			}
		}

		public bool IsCalibrated
		{
			// CalibrationData is image pixels per metre, as set by the SCALE mouse-up. Zero or
			// below means no calibration.
			get { return CalibrationData > 0.0; }
		}

		/// <summary>the ruler window open on this control or on its master</summary>
		protected DistanceDisplay masterRuler
		{
			get { return m_master != null ? m_master.ruler : ruler; }
		}
		#endregion

		#region API
		public void lockImage()
		{
			// A Mutex is owned by the thread that waited on it. Every lockImage must be paired
			// with releaseImage on that same thread.
			m_ImageMutex.WaitOne();
		}

		public void releaseImage()
		{
			m_ImageMutex.ReleaseMutex();
		}

		/// <summary>whether painting is fast enough for TargetFPS (then repaints are done at once)</summary>
		public bool AutoRepaint()
		{
			// Averages the recorded paint durations. Each entry is unboxed as long, so the queue
			// must hold only boxed longs.
			double sum = 0;
			object[] times = m_repaintTimes.ToArray();
			foreach (object t in times)
				sum += (long)t;
			// Compared with the frame budget in milliseconds: at a TargetFPS of 25 the budget is
			// 40, so a 40 ms average is realtime and 41 ms is not. An empty queue counts as
			// realtime.
			bool realtime = times.Length == 0 || sum / times.Length <= 1000.0 / TargetFPS;
			// The event fires only when the verdict flips, not on every call.
			if (realtime != m_wasRealtime)
			{
				m_wasRealtime = realtime;
				raise_OnUpdateFrequencyChange(realtime);
			}
			return realtime;
		}

		public void fowChangeAll(bool show)
		{
			Selection fow = FogOfWar;
			Image img = Image;
			if (fow == null || img == null)
				return;
			Rectangle all = new Rectangle(0, 0, img.Width, img.Height);
			if (show)
				fow.addRect(all);
			else
				fow.subRect(all);
			raise_OnContentChange(Everything);
		}

		/// <summary>distance in metres between two image points; the blueprint must be calibrated</summary>
		public double getCalibratedDistance(Point A, Point B)
		{
			if (!IsCalibrated)
				throw new InvalidOperationException(Messages.TheBlueprintHastToBeCalibratedFirst);
			// Example: with 25 px per metre, points (0,0) and (30,40) are 50 px apart, giving 2 m.
			return distance(A, B) / CalibrationData;
		}

		/// <summary>a copy of the markers (the master's, on a slave)</summary>
		public Marker[] getAllMarkers()
		{
			// Only the array is copied. The Marker objects are shared, so changing one still
			// changes what the view shows.
			return m_master != null ? m_master.getAllMarkers() : (Marker[])m_positionMarker.Clone();
		}

		public void repaintMarker(Marker m)
		{
			raise_OnContentChange(getMarkerRegion(m));
			// Announced again only for markers in this control's own list; a marker not in the
			// list only gets its region repainted.
			if (Array.IndexOf(m_positionMarker, m) >= 0)
				raise_OnMarkerAdded(m);  // announced again in full: the players see its new name, colour or picture
		}

		/// <summary>selects the marker from outside (the caller already knows, so its MarkerData is not told)</summary>
		public void forceMarkerSelected(Marker m)
		{
			// Unlike selectMarker, it does not call MarkerData.Selected on the old or new marker.
			setActiveMarker(m);
		}
		#endregion

		#region coordinates and regions
		private double viewZoom
		{
			get { return m_master != null ? m_master.viewZoom : m_ZoomFactor; }
		}

		private Point centerPoint()
		{
			if (m_master != null)
				return m_master.centerPoint();
			if (m_Center != null)
				return (Point)m_Center;
			Image img = m_OriginalImage;
			return img == null ? Point.Empty : new Point(img.Width / 2, img.Height / 2);
		}

		/// <summary>screen position of the image point (0, 0)</summary>
		private PointF viewOrigin()
		{
			Point c = centerPoint();
			double z = viewZoom;
			// Example: client 800×600, centre (1000,500), zoom 0.5 gives an origin of (400−500,
			// 300−250) = (−100, 50).
			return new PointF((float)(ClientSize.Width / 2.0 - c.X * z), (float)(ClientSize.Height / 2.0 - c.Y * z));
		}

		private Point toImage(Point screen)
		{
			PointF o = viewOrigin();
			double z = viewZoom;
			// Floor, not truncation, so screen points left of or above the image map to negative
			// pixels instead of rounding toward 0. With the origin above, screen (400,300) maps to
			// (1000,500).
			return new Point((int)Math.Floor((screen.X - o.X) / z), (int)Math.Floor((screen.Y - o.Y) / z));
		}

		private Point toScreen(Point img)
		{
			PointF o = viewOrigin();
			double z = viewZoom;
			// Rounds to the nearest pixel, so at zoom above 1 toImage(toScreen(p)) returns p, but
			// the reverse round trip can shift by up to a zoom step.
			return new Point((int)Math.Round(o.X + img.X * z), (int)Math.Round(o.Y + img.Y * z));
		}

		private Point[] toScreen(Point[] img)
		{
			return Array.ConvertAll(img, toScreen);
		}

		private static double distance(PointF a, PointF b)
		{
			return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
		}

		private float markerScale(Marker m)
		{
			// Line markers always scale with the zoom, since their ends are image points. Other
			// markers keep their pixel size unless ScaleMarkersWithZoom is set.
			return (m is LineMarker || ScaleMarkersWithZoom) ? (float)viewZoom : 1f;
		}

		/// <summary>screen region covered by the marker and its name</summary>
		protected Region getMarkerRegion(Marker m)
		{
			if (m == null)
				return new Region(Rectangle.Empty);
			ImageMarker im = m as ImageMarker;
			Point p = toScreen(m.Coord);
			// Half the larger of Size and an image marker's PixelSize, scaled, plus a 6 px margin.
			// Example: Size 10 at scale 1 gives r = 11, a 22×22 square.
			int r = (int)(Math.Max(m.Size, im != null ? im.PixelSize : 0) * markerScale(m) / 2) + 6;
			Rectangle rect = new Rectangle(p.X - r, p.Y - r, 2 * r, 2 * r);
			// Adds a 200×20 strip starting r−4 below the centre, covering the name that DrawImage
			// centres just under the marker.
			return new Region(Rectangle.Union(rect, new Rectangle(p.X - 100, p.Y + r - 4, 200, 20)));
		}

		/// <summary>screen region covered by the polygon (image coordinates)</summary>
		protected Region getPolyRegion(Point[] poly)
		{
			if (poly == null || poly.Length == 0)
				return new Region(Rectangle.Empty);
			Point[] s = toScreen(poly);
			int x0 = int.MaxValue, y0 = int.MaxValue, x1 = int.MinValue, y1 = int.MinValue;
			foreach (Point p in s)
			{
				x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y);
				x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y);
			}
			// The box around all vertices, widened by 4 px each side (the right and bottom +5
			// because FromLTRB's far edge is exclusive) to cover the pen and vertex handles.
			return new Region(Rectangle.FromLTRB(x0 - 4, y0 - 4, x1 + 5, y1 + 5));
		}

		/// <summary>topmost marker under the screen point</summary>
		private Marker markerAt(Point screen)
		{
			// Searches from the end because DrawImage paints in array order, so later markers lie
			// on top and win.
			for (int i = m_positionMarker.Length - 1; i >= 0; i--)
			{
				Marker m = m_positionMarker[i];
				LineMarker lm = m as LineMarker;
				if (lm != null)
				{
					Point a = toScreen(lm.A), b = toScreen(lm.B);
					double dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
					// Projects the point onto the segment and clamps t to 0..1, so clicks beyond
					// the ends measure to the nearest end point. Example: a=(0,0), b=(10,0), click
					// (15,3) gives t=1 and a distance to (10,0) of 5.8, which is a miss.
					double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((screen.X - a.X) * dx + (screen.Y - a.Y) * dy) / len));
					if (distance(new PointF((float)(a.X + t * dx), (float)(a.Y + t * dy)), screen) <= 5)
						return m;
					continue;
				}
				// Point markers are hit within half their scaled size, but never less than 5 px,
				// so tiny markers stay clickable.
				if (distance(toScreen(m.Coord), screen) <= Math.Max(5, m.Size * markerScale(m) / 2))
					return m;
			}
			return null;
		}
		#endregion

		#region drawing
		protected virtual void DrawImage(Graphics g, Rectangle clip)
		{
			ImageViewerControl src = m_master ?? this;
			DecorationLevel deco = Decoration;
			// Depends on DecorationLevel being ordered: every level from HEAVY up gets the
			// background texture, and SUBTLE gets the grid.
			if (deco >= DecorationLevel.HEAVY || deco == DecorationLevel.SUBTLE)
				using (TextureBrush tb = new TextureBrush(deco == DecorationLevel.SUBTLE ? Properties.Resources.grid : Properties.Resources.bg))
					g.FillRectangle(tb, clip);
			Selection fow = null;
			// Locks the control that owns the image and fog: the master's on a slave, since those
			// fields live there.
			src.lockImage();
			try
			{
				Bitmap img = src.m_OriginalImage;
				fow = src.m_fogOfWar;
				if (img != null)
				{
					double z = viewZoom;
					PointF o = viewOrigin();
					RectangleF full = new RectangleF(o.X, o.Y, (float)(img.Width * z), (float)(img.Height * z));
					// Only the visible part of the scaled image is drawn. srcRect maps that screen
					// rectangle back to image pixels so GDI+ scales just that part.
					RectangleF vis = RectangleF.Intersect(full, new RectangleF(0, 0, ClientSize.Width, ClientSize.Height));
					if (deco != DecorationLevel.NONE)
						using (Pen frame = new Pen(Color.FromArgb(160, 0, 0, 0), deco == DecorationLevel.SUBTLE ? 2f : 6f))
							g.DrawRectangle(frame, full.X - frame.Width / 2, full.Y - frame.Width / 2, full.Width + frame.Width, full.Height + frame.Width);
					if (vis.Width > 0 && vis.Height > 0)
					{
						RectangleF srcRect = new RectangleF((float)((vis.X - o.X) / z), (float)((vis.Y - o.Y) / z), (float)(vis.Width / z), (float)(vis.Height / z));
						// At 1:1 nearest neighbour keeps pixels crisp. Any other zoom is filtered
						// bilinearly.
						g.InterpolationMode = z == 1.0 ? InterpolationMode.NearestNeighbor : InterpolationMode.Bilinear;
						g.DrawImage(img, vis, srcRect, GraphicsUnit.Pixel);
						if (fow != null)
							fow.draw(g, vis, srcRect, m_master != null);
					}
				}
			}
			finally
			{
				src.releaseImage();
			}
			g.SmoothingMode = SmoothingMode.AntiAlias;
			drawPolygons(g);
			foreach (Marker m in src.m_positionMarker)
			{
				// On a slave, markers whose position the fog does not show are left out entirely,
				// name included.
				if (m_master != null && fow != null && !fow.isVisible(m.Coord))
					continue;
				Point p = toScreen(m.Coord);
				if (m is ImageMarker)
					((ImageMarker)m).Draw(g, p.X, p.Y, m_master != null);
				else
					m.Draw(g, p.X, p.Y, markerScale(m));
				if (m.Name != null)
					drawLabel(g, m.Name, m.Col, p.X, p.Y + (int)(m.Size * markerScale(m) / 2) + 2, true);
			}
			drawRulerAndSelection(g, src);
			drawBeacon(g, src);
			// m_borderSize is a boxed Size or null; when set, a dashed yellow frame of that size
			// is centred in the view.
			if (m_borderSize is Size)
			{
				Size s = (Size)m_borderSize;
				using (Pen p = new Pen(Color.Yellow, 2f) { DashStyle = DashStyle.Dash })
					g.DrawRectangle(p, (ClientSize.Width - s.Width) / 2, (ClientSize.Height - s.Height) / 2, s.Width, s.Height);
			}
			if (deco == DecorationLevel.ANIMATED)
				drawLabel(g, Messages.ResourceManager.GetString("RandomDecorationString" + sloganIndex()), Color.White, ClientSize.Width / 2, ClientSize.Height - 24, true);
		}

		private void drawLabel(Graphics g, string text, Color col, int x, int y, bool centered)
		{
			if (string.IsNullOrEmpty(text))
				return;
			SizeF sz = g.MeasureString(text, m_font);
			float left = centered ? x - sz.Width / 2 : x;
			using (Brush shadow = new SolidBrush(Color.FromArgb(200, 0, 0, 0)))
			using (Brush fore = new SolidBrush(col))
			{
				// Drawn twice: a dark copy offset by 1 px as a shadow, then the coloured text.
				g.DrawString(text, m_font, shadow, left + 1, y + 1);
				g.DrawString(text, m_font, fore, left, y);
			}
		}

		private void drawPolygons(Graphics g)
		{
			if (m_otherPolys != null)
				foreach (KeyValuePair<Point[], Color> poly in m_otherPolys)
				{
					// Fewer than two points are skipped. Two points get an outline only, since
					// filling needs at least three.
					if (poly.Key == null || poly.Key.Length < 2)
						continue;
					Point[] s = toScreen(poly.Key);
					if (s.Length >= 3)
						using (Brush b = new SolidBrush(getTransparentPolyColor(poly.Value)))
							g.FillPolygon(b, s);
					using (Pen p = new Pen(getDarkerPolyColor(poly.Value), 2f))
						g.DrawPolygon(p, s);
				}
			// The polygon being drawn is an open polyline through its points plus the mouse
			// position. Handles go only on real points, because the loop stops before that last,
			// appended point.
			if (myMouseState == MouseState.PAINT_POLY && m_polyPoints != null && m_polyPoints.Length > 0)
			{
				// m_polyColor is a boxed Color or null; null draws in blue.
				Color c = m_polyColor is Color ? (Color)m_polyColor : Color.Blue;
				Point[] s = toScreen(m_polyPoints);
				Array.Resize(ref s, s.Length + 1);
				s[s.Length - 1] = m_mousePos;
				using (Pen p = new Pen(c, 2f))
					g.DrawLines(p, s);
				using (Brush b = new SolidBrush(getDarkerPolyColor(c)))
					for (int i = 0; i < s.Length - 1; i++)
						g.FillRectangle(b, s[i].X - 3, s[i].Y - 3, 7, 7);
			}
		}

		/// <summary>ruler or calibration line, selection rectangle (a slave shows the master's ruler)</summary>
		private void drawRulerAndSelection(Graphics g, ImageViewerControl src)
		{
			if (src.m_MarkerStart == null || src.m_MarkerEnd == null)
				return;
			Point a = toScreen((Point)src.m_MarkerStart), b = toScreen((Point)src.m_MarkerEnd);
			MouseState state = masterMouseState;
			using (Pen p = new Pen(Color.Yellow, 2f))
			{
				// The selection rectangle shows only on the master. A slave draws the master's
				// line only in MARK state.
				if (m_master == null && (state == MouseState.ADD_SELECTION || state == MouseState.REMOVE_SELECTION))
				{
					p.DashStyle = DashStyle.Dash;
					g.DrawRectangle(p, Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y)));
				}
				else if (state == MouseState.MARK || (state == MouseState.SCALE && m_master == null))
				{
					g.DrawLine(p, a, b);
					if (state == MouseState.MARK && IsCalibrated)
					{
						// The distance label goes 8 px right of and below the line's end point, in
						// the same format as the ruler window.
						double meters = getCalibratedDistance((Point)src.m_MarkerStart, (Point)src.m_MarkerEnd);
						drawLabel(g, DistanceDisplay.format(meters, MetricSystem), Color.Yellow, b.X + 8, b.Y + 8, false);
					}
				}
			}
		}

		private void drawBeacon(Graphics g, ImageViewerControl src)
		{
			ValueType bv = src.m_beacon;
			double t = (DateTime.Now - BeaconStart).TotalSeconds;
			if (!(bv is BeaconType) || t > BeaconSeconds)
				return;
			BeaconType beacon = (BeaconType)bv;
			Point p = toScreen(beacon.Coord);
			for (int i = 0; i < 3; i++)
			{
				// Three rings offset by a third of a cycle; one cycle lasts 1/1.5 ≈ 0.67 s. Radius
				// grows from 4 to 40 px while alpha falls from 255 to 0. Example t=0.2: the first
				// ring has phase 0.3, radius 14 and alpha 178.
				double phase = (t * 1.5 + i / 3.0) % 1.0;
				int r = (int)(4 + phase * 36);
				using (Pen pen = new Pen(Color.FromArgb((int)(255 * (1 - phase)), beacon.Col), 3f))
					g.DrawEllipse(pen, p.X - r, p.Y - r, 2 * r, 2 * r);
			}
			drawLabel(g, beacon.Name, beacon.Col, p.X + 10, p.Y + 10, false);
		}

		private static int sloganIndex()
		{
			// Whole seconds divided by 10, modulo 6: the index stays for 10 s and repeats every
			// minute.
			return (int)(DateTime.Now.Ticks / TimeSpan.TicksPerSecond / 10 % 6);
		}

		/// <summary>animates the beacon, and the slogans of the animated decoration</summary>
		private void beaconTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Uses the beacon's start time to decide whether rings are still running.
			bool active = (DateTime.Now - m_beaconStart).TotalSeconds <= BeaconSeconds;
			if (!active && m_decoration != DecorationLevel.ANIMATED)
				m_beaconTimer.Stop();
			int slogan = sloganIndex();
			// Repaints while a beacon runs, once more on the first tick after it ends
			// (m_beaconActive is still true) so the rings get erased, and whenever the slogan
			// index changes.
			if (active || m_beaconActive || slogan != m_slogan)
			{
				m_beaconActive = active;
				m_slogan = slogan;
				raise_OnContentChange(Everything);
			}
		}
		#endregion

		#region mouse handling
		private void markerSelectionChanged(Marker m)
		{
			foreach (Marker o in m_positionMarker)
				o.Selected = o == m;
			raise_OnContentChange(Everything);
		}

		/// <summary>selects a marker clicked by the user and tells the data of the old and the new one</summary>
		private void selectMarker(Marker m)
		{
			Marker old = m_activeMarker;
			// Clicking the active marker again does nothing, so its MarkerData is not told twice.
			if (old == m)
				return;
			if (old != null && old.Data != null)
				old.Data.Selected(false);
			setActiveMarker(m);
			// m must not be null here: it is dereferenced unconditionally.
			if (m.Data != null)
				m.Data.Selected(true);
		}

		private void moveMarker(Marker m, Point p)
		{
			// An unchanged position raises no events, so repeated DragOver and mouse-move calls at
			// the same spot cost nothing.
			if (m.Coord == p)
				return;
			// The old region is taken before the move and merged with the new one, so both the
			// vacated and the new spot repaint.
			Region r = getMarkerRegion(m);
			m.Coord = p;
			r.Union(getMarkerRegion(m));
			raise_OnMarkerMoved(m);
			raise_OnContentChange(r);
			fowShowPolygon(raise_OnVisibilityRequest(p));
		}

		private void markerMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			((ContextMenuStrip)sender).Closed -= markerMenuClosed;
			if (myMouseState == MouseState.CONTEXT_MENU)
				cleanUp();
		}

		private void paintFow(Point p)
		{
			// Diameter of at least 1 pixel, centred on p. Example: size 20 at (100,100) gives a
			// 20×20 box at (90,90).
			int d = Math.Max(1, m_fowBrushSize);
			Rectangle r = new Rectangle(p.X - d / 2, p.Y - d / 2, d, d);
			if (myMouseState == MouseState.ADD_BBRUSH)
				FogOfWar.addEllipse(r);
			else
				FogOfWar.subEllipse(r);
			// Passes the box's two corners as a polygon so getPolyRegion converts them to a padded
			// screen rectangle.
			raise_OnContentChange(getPolyRegion(new Point[] { r.Location, new Point(r.Right, r.Bottom) }));
		}

		/// <summary>asks for the real length of the calibration line, in metres (0 if cancelled)</summary>
		private double askForLength()
		{
			using (Form f = new Form())
			{
				// Accepts 0.1 to 100000 with one decimal place, starting at 10.
				NumericUpDown num = new NumericUpDown { DecimalPlaces = 1, Minimum = 0.1M, Maximum = 100000M, Value = 10M, Location = new Point(10, 30), Width = 120 };
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(140, 28) };
				f.Controls.Add(new Label { Text = MetricSystem ? "Länge der Linie in Metern:" : "Länge der Linie in Fuß:", Location = new Point(10, 8), AutoSize = true });
				f.Controls.AddRange(new Control[] { num, ok });
				f.Text = "Maßstab kalibrieren";
				f.AcceptButton = ok;
				f.FormBorderStyle = FormBorderStyle.FixedDialog;
				f.MinimizeBox = f.MaximizeBox = f.ShowInTaskbar = false;
				f.StartPosition = FormStartPosition.CenterParent;
				f.ClientSize = new Size(230, 62);
				if (f.ShowDialog(this) != DialogResult.OK)
					return 0;
				// Applies text typed but not yet committed before num.Value is read.
				NumericUpDownHelper.acceptTypedValues(f);
				// Feet are turned into metres: 32.8 ft / 3.2808 ≈ 10.0 m, so CalibrationData is in
				// pixels per metre either way.
				return MetricSystem ? (double)num.Value : (double)num.Value / DistanceDisplay.FeetPerMeter;
			}
		}

		private void ImageViewerControl_MouseDown(object sender, MouseEventArgs e)
		{
			// Takes keyboard focus on any press, even on a slave or an empty view.
			Focus();
			m_mousePos = e.Location;
			// Slaves and empty views ignore presses. MouseUp still forwards their left clicks.
			if (m_master != null || Image == null)
				return;
			Point p = toImage(e.Location);
			bool left = e.Button == MouseButtons.Left;
			switch (myMouseState)
			{
				case MouseState.NOTHING:
					// With no tool active, a press on a marker selects it; a right press opens its
					// data's menu, or the default menu. A left press on a movable marker starts
					// dragging it. A left press on empty space starts a possible pan.
					Marker m = markerAt(e.Location);
					if (m != null)
					{
						selectMarker(m);
						if (e.Button == MouseButtons.Right)
						{
							ContextMenuStrip menu = (m.Data != null ? m.Data.ContextMenu() : null) ?? markerMenu;
							myMouseState = MouseState.CONTEXT_MENU;
							menu.Closed += markerMenuClosed;
							menu.Show(this, e.Location);
						}
						else if (left && m.Movable)
						{
							// Example: marker at (50,50), pressed at (47,52), gives an offset of
							// (3,−2).
							m_grabOffset = new Point(m.Coord.X - p.X, m.Coord.Y - p.Y);
							Cursor = Cursors.Hand;
							myMouseState = MouseState.PLACE_MARKER;
						}
					}
					else if (left)
					{
						m_StartPoint = e.Location;
						m_panCenter = centerPoint();
					}
					break;
				case MouseState.MARK:
				case MouseState.SCALE:
				case MouseState.ADD_SELECTION:
				case MouseState.REMOVE_SELECTION:
					if (left)
					{
						// Start and end at the same point; MouseMove extends the end while the
						// button is held.
						MarkerStart = p;
						MarkerEnd = p;
					}
					else if (myMouseState != MouseState.MARK)
						cleanUp();
					break;
				case MouseState.ADD_BBRUSH:
				case MouseState.REMOVE_BRUSH:
					if (left)
						paintFow(p);
					else
						fowEndChanges();
					break;
				case MouseState.PAINT_POLY:
					if (left)
						unsafe
						{
							// pt is passed by address, so the value appended is whatever pt holds
							// after the call. The point is added when no handler is set or the
							// call returns true.
							Point pt = p;
							if (m_pointToBeAddedToPoly == null || raise_OnPointToBeAddedToPoly(&pt))
							{
								Array.Resize(ref m_polyPoints, m_polyPoints.Length + 1);
								m_polyPoints[m_polyPoints.Length - 1] = pt;
							}
						}
					else
						closePoly();
					Invalidate();
					break;
			}
		}

		private void ImageViewerControl_MouseMove(object sender, MouseEventArgs e)
		{
			m_mousePos = e.Location;
			if (m_master != null || Image == null)
				return;
			Point p = toImage(e.Location);
			bool left = e.Button == MouseButtons.Left;
			switch (myMouseState)
			{
				case MouseState.NOTHING:
					if (left && m_StartPoint != null)
					{
						Point s = (Point)m_StartPoint;
						Size drag = SystemInformation.DragSize;
						// Panning starts once the pointer leaves the system drag box. Once the
						// centre has moved, every move pans. Example: at zoom 2, dragging 40 px
						// right moves the centre 20 image pixels left.
						if (centerPoint() != m_panCenter || Math.Abs(e.X - s.X) > drag.Width || Math.Abs(e.Y - s.Y) > drag.Height)
							Center = new Point(m_panCenter.X - (int)Math.Round((e.X - s.X) / viewZoom), m_panCenter.Y - (int)Math.Round((e.Y - s.Y) / viewZoom));
					}
					break;
				case MouseState.MARK:
				case MouseState.SCALE:
				case MouseState.ADD_SELECTION:
				case MouseState.REMOVE_SELECTION:
					if (left && m_MarkerStart != null)
					{
						MarkerEnd = p;
						// The ruler window updates live in MARK mode. The line label in the view
						// follows on the repaint below.
						if (myMouseState == MouseState.MARK && ruler != null && IsCalibrated)
							ruler.showDistance(getCalibratedDistance((Point)m_MarkerStart, p), MetricSystem);
						raise_OnContentChange(Everything);
					}
					break;
				case MouseState.ADD_BBRUSH:
				case MouseState.REMOVE_BRUSH:
					if (left)
						paintFow(p);
					break;
				case MouseState.PLACE_MARKER:
					if (m_activeMarker != null)
						moveMarker(m_activeMarker, new Point(p.X + m_grabOffset.X, p.Y + m_grabOffset.Y));
					break;
				case MouseState.PAINT_POLY:
					// Repaints so the rubber-band segment follows the mouse.
					if (m_polyPoints != null && m_polyPoints.Length > 0)
						Invalidate();
					break;
			}
		}

		private void ImageViewerControl_MouseUp(object sender, MouseEventArgs e)
		{
			Point p = toImage(e.Location);
			bool left = e.Button == MouseButtons.Left;
			if (m_master != null || Image == null)
			{
				if (left)
					raise_OnUnhandledClick(this, e, p);
				return;
			}
			switch (myMouseState)
			{
				case MouseState.NOTHING:
					// A click counts only if the press began on empty space and the view did not
					// pan.
					if (left && m_StartPoint != null && centerPoint() == m_panCenter)
						raise_OnUnhandledClick(this, e, p);
					m_StartPoint = null;
					break;
				case MouseState.SCALE:
					if (left && m_MarkerStart != null)
					{
						Point a = (Point)m_MarkerStart;
						double pixels = distance(a, p);
						// A zero-length line skips the dialog. Example: 250 px for 10 m sets
						// CalibrationData to 25 px per metre; a cancelled dialog returns 0 and
						// leaves it unchanged.
						double meters = pixels > 0 ? askForLength() : 0;
						cleanUp();
						if (meters > 0)
							CalibrationData = pixels / meters;
						raise_OnContentChange(Everything);
					}
					break;
				case MouseState.ADD_SELECTION:
				case MouseState.REMOVE_SELECTION:
					if (left && m_MarkerStart != null)
					{
						Point a = (Point)m_MarkerStart;
						// The +1 makes both corner pixels part of the rectangle, so a click
						// without dragging covers one pixel.
						Rectangle r = Rectangle.FromLTRB(Math.Min(a.X, p.X), Math.Min(a.Y, p.Y), Math.Max(a.X, p.X) + 1, Math.Max(a.Y, p.Y) + 1);
						if (myMouseState == MouseState.ADD_SELECTION)
							FogOfWar.addRect(r);
						else
							FogOfWar.subRect(r);
						MarkerStart = null;
						MarkerEnd = null;
						if (m_fowEndAfterStroke)
							fowEndChanges();
						raise_OnContentChange(Everything);
					}
					break;
				case MouseState.ADD_BBRUSH:
				case MouseState.REMOVE_BRUSH:
					if (left && m_fowEndAfterStroke)
						fowEndChanges();
					break;
				case MouseState.PLACE_MARKER:
					m_grabOffset = Point.Empty;
					cleanUp();
					break;
			}
		}

		/// <summary>a marker dragged in (a character from Squad Manager) is placed where it is dropped</summary>
		private void ImageViewerControl_DragOver(object sender, DragEventArgs e)
		{
			// Placement happens during the drag itself: every DragOver moves the marker under the
			// cursor. A marker not yet in the list is added first; a known one is selected.
			Marker m = e.Data.GetDataPresent(typeof(Marker)) ? (Marker)e.Data.GetData(typeof(Marker)) : null;
			if (m == null || m_master != null || Image == null)
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			e.Effect = DragDropEffects.Move;
			if (Array.IndexOf(m_positionMarker, m) < 0)
				addMarker(m);
			else
				setActiveMarker(m);
			// e.X and e.Y are screen coordinates, hence PointToClient before toImage.
			moveMarker(m, toImage(PointToClient(new Point(e.X, e.Y))));
		}
		#endregion
	}
}
