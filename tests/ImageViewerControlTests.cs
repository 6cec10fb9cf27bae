/*
 * Tests ImageViewerControl through a subclass that calls its protected mouse, drag-and-drop and
 * paint handlers directly, so no real input is needed. Results are read by rendering the control
 * into an off-screen bitmap and matching colours near expected points, and by reading the
 * fog-of-war mask. The tests cover zoom and panning, scale calibration and the ruler, fog editing,
 * markers with their menus and events, painted polygons, beacons, and a slave control mirroring a
 * master. Tests that open menus, modal dialogs or use screen coordinates put the control on a
 * shown Form. The calibration dialog is answered by a Windows Forms timer, because the modal
 * dialog's message loop keeps firing its ticks while the test thread waits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ImageViewer;
using UmbraImageLib;
using Xunit;

namespace Tests
{
    public class ImageViewerControlTests
    {
        /// <summary>the control with its protected mouse, drag and paint entry points opened</summary>
        class Viewer : ImageViewerControl
        {
            /// <summary>
            /// The image is white and exactly the control's size, so at zoom 1 with the default
            /// centre, image points and client points coincide; most pixel checks below rely on
            /// that.
            /// </summary>
            public Viewer() { Size = new Size(400, 300); Image = new Bitmap(400, 300); using (Graphics g = Graphics.FromImage(Image)) g.Clear(Color.White); }
            /// <summary>
            /// Any text other than down, move or up is treated as a wheel event, and delta matters
            /// only for the wheel.
            /// </summary>
            public void Mouse(string what, int x, int y, MouseButtons b = MouseButtons.Left, int delta = 0)
            {
                MouseEventArgs e = new MouseEventArgs(b, 1, x, y, delta);
                if (what == "down") OnMouseDown(e); else if (what == "move") OnMouseMove(e); else if (what == "up") OnMouseUp(e); else OnMouseWheel(e);
            }
            public void Click(int x, int y, MouseButtons b = MouseButtons.Left) { Mouse("down", x, y, b); Mouse("up", x, y, b); }
            /// <summary>
            /// The move to the midpoint gives the control motion between press and release, as a
            /// real drag would.
            /// </summary>
            public void Drag(int x0, int y0, int x1, int y1) { Mouse("down", x0, y0); Mouse("move", (x0 + x1) / 2, (y0 + y1) / 2); Mouse("move", x1, y1); Mouse("up", x1, y1); }
            /// <summary>
            /// The DataObject carries the Marker under its own type, and DragOver comes before
            /// DragDrop as in a real drag. The x and y given are screen coordinates.
            /// </summary>
            public void DropMarker(Marker m, int x, int y) { DataObject d = new DataObject(); d.SetData(m); OnDragOver(new DragEventArgs(d, 0, x, y, DragDropEffects.Move, DragDropEffects.Move)); OnDragDrop(new DragEventArgs(d, 0, x, y, DragDropEffects.Move, DragDropEffects.Move)); }
            public ToolStripMenuItem Menu(string text) { return find(ContextMenuStrip.Items, text); }
            /// <summary>
            /// Searches submenus depth first and compares texts with the ampersand mnemonic marks
            /// removed; items that are not menu items, such as separators, are skipped.
            /// </summary>
            static ToolStripMenuItem find(ToolStripItemCollection items, string text)
            {
                foreach (ToolStripMenuItem i in items.OfType<ToolStripMenuItem>())
                    if (i.Text.Replace("&", "") == text) return i;
                    else if (find(i.DropDownItems, text) is ToolStripMenuItem sub) return sub;
                return null;
            }
            /// <summary>
            /// Paints through the control's own drawing routine into a bitmap the size of the
            /// control, so pixels can be checked without a screen.
            /// </summary>
            public Bitmap Render() { Bitmap b = new Bitmap(Width, Height); using (Graphics g = Graphics.FromImage(b)) DrawImage(g, ClientRectangle); return b; }
            /// <summary>
            /// A mask pixel with red above 127 counts as revealed in these tests.
            /// </summary>
            public bool Revealed(int x, int y) { return FogOfWar.MaskMarker.GetPixel(x, y).R > 127; }
        }

        /// <summary>
        /// Records every selection call in order and offers a one-item menu, so a test can see
        /// whether the control shows the data's own menu.
        /// </summary>
        class Data : MarkerData
        {
            public List<bool> calls = new List<bool>();
            public ContextMenuStrip menu = new ContextMenuStrip();
            public Data() { menu.Items.Add("Tür öffnen"); }
            public void Selected(bool selected) { calls.Add(selected); }
            public ContextMenuStrip ContextMenu() { return menu; }
        }

        /// <summary>
        /// Scans a square of (2r+1)² pixels, 49 for r = 3, and accepts a pixel whose summed channel
        /// difference is under 60. With r = 0 only the pixel itself is checked, and the square must
        /// lie inside the bitmap.
        /// </summary>
        static bool near(Bitmap b, int x, int y, Color c, int r = 3)
        {
            for (int dx = -r; dx <= r; dx++)
                for (int dy = -r; dy <= r; dy++)
                {
                    Color p = b.GetPixel(x + dx, y + dy);
                    if (Math.Abs(p.R - c.R) + Math.Abs(p.G - c.G) + Math.Abs(p.B - c.B) < 60) return true;
                }
            return false;
        }

        /// <summary>answers the next modal dialog (the calibration prompt) with the given length</summary>
        static void answerDialog(decimal value)
        {
            // The dialog only opens during a later drag and blocks the test thread until answered,
            // so the timer must be started before that drag.
            Timer t = new Timer { Interval = 100 };
            t.Tick += delegate
            {
                // The dialog is found by its title, the newest matching form first, and ticks
                // before it opens do nothing.
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Text == "Maßstab kalibrieren");
                if (f == null) return;
                // Stopping first makes the timer answer only one dialog.
                t.Stop();
                f.Controls.OfType<NumericUpDown>().First().Value = value;
                // Setting DialogResult on a modal form closes it and ends the blocking call.
                f.DialogResult = DialogResult.OK;
            };
            t.Start();
        }

        [Fact]
        public void ShowsTheImageZoomsSnappingToOnePansAndShowsActualSize()
        {
            Viewer v = new Viewer();
            // The 10x10 red square covers image points 195 to 204 around the centre (200,150).
            using (Graphics g = Graphics.FromImage(v.Image)) g.FillRectangle(Brushes.Red, 195, 145, 10, 10);
            // The whole fog is revealed, so it cannot cover the square.
            v.fowChangeAll(true);
            Assert.True(near(v.Render(), 200, 150, Color.Red, 0));
            List<double> zooms = new List<double>();
            v.OnZoomChange += z => zooms.Add(z);
            v.Mouse("wheel", 200, 150, MouseButtons.None, 120);
            v.Mouse("wheel", 200, 150, MouseButtons.None, 120);
            v.Mouse("wheel", 200, 150, MouseButtons.None, -120);
            v.Mouse("wheel", 200, 150, MouseButtons.None, -120);
            Assert.Equal(1.0, v.ZoomFactor);                 // 1.2 - 0.1 - 0.1 snaps to exactly 1
            // Every wheel step raises OnZoomChange once, so four steps give four events.
            Assert.Equal(4, zooms.Count);
            v.ZoomFactor = 2.0;
            // At zoom 2 around (200,150) the square spans 190 to 210 on screen, so (193,143) is
            // red, while 186 to 188 lies outside it.
            Assert.True(near(v.Render(), 193, 143, Color.Red, 0) && !near(v.Render(), 187, 150, Color.Red, 1));   // doubled around the centre
            v.ShowActualSize();
            Assert.Equal(1.0, v.ZoomFactor);
            Point? pos = null;
            v.OnPositionChange += (x, y) => pos = new Point(x, y);
            // The image follows the mouse by (+50,+20), so the centre moves the other way to
            // (150,130) and the square shows at (250,170).
            v.Drag(100, 100, 150, 120);
            Assert.Equal(new Point(150, 130), pos);
            Assert.True(near(v.Render(), 250, 170, Color.Red, 0));
            // A null centre returns to the image centre (200,150) and reports it.
            v.Center = null;
            Assert.Equal(new Point(200, 150), pos);
            Selection fog = v.FogOfWar;
            // A new image gets its own fog and is centred, so for 50x40 the reported centre is
            // (25,20).
            v.Image = new Bitmap(50, 40);                       // a new blueprint: own fog, all hidden, centred
            Assert.NotSame(fog, v.FogOfWar);
            Assert.False(v.Revealed(25, 20));
            Assert.Equal(new Point(25, 20), pos);
        }

        [Fact]
        public void CalibratesWithALineAndMeasuresWithTheRuler()
        {
            Viewer v = new Viewer();
            Form f = new Form { ClientSize = v.Size };
            f.Controls.Add(v);
            f.Show();
            // The markers are 30 by 40 pixels apart, which makes 50 pixels.
            Marker a = new Marker(Marker.Style.Circle) { Coord = new Point(0, 0) }, b = new Marker(Marker.Style.Circle) { Coord = new Point(30, 40) };
            // An uncalibrated control refuses to measure and disables the ruler menu.
            Assert.Throws<InvalidOperationException>(() => v.getCalibratedDistance(a, b));
            Assert.False(v.Menu("Entfernung messen").Enabled);
            int calibrated = 0;
            v.OnCalibrated += () => calibrated++;
            // The menu item only starts the calibration; the dialog opens once the line is drawn.
            v.Menu("Maßstab kalibrieren...").PerformClick();
            answerDialog(10);
            v.Drag(100, 100, 200, 100);                      // 100 px are 10 m
            Assert.Equal(1, calibrated);
            // 100 pixels for 10 m give a scale of 10, so the 50-pixel distance is 5 m.
            Assert.Equal(10.0, v.CalibrationData, 6);
            Assert.Equal(5.0, v.getCalibratedDistance(a, b), 6);
            v.Menu("Entfernung messen").PerformClick();
            // A 75-pixel line is 7.5 m, and the ruler shows it in a DistanceDisplay form.
            v.Drag(50, 50, 50, 125);
            Form ruler = Application.OpenForms.OfType<DistanceDisplay>().Single();
            Assert.Matches("^7[.,]5 m$", ruler.Controls[0].Text);
            v.MetricSystem = false;
            v.Drag(50, 50, 50, 125);
            // In feet the same 7.5 m are 7.5 / 0.3048 ≈ 24.6 ft.
            Assert.Matches("^24[.,]6 ft$", ruler.Controls[0].Text);
            f.Close();
        }

        [Fact]
        public void FogOfWarIsRevealedAndHiddenByRectangleBrushPolygonAndAll()
        {
            Viewer v = new Viewer();
            Assert.False(v.Revealed(200, 150));                 // a new map is hidden
            List<object> rects = new List<object>();
            v.FogOfWar.OnSelectionRectAdded += r => rects.Add(r);
            v.Menu("Bereich hinzufügen...").PerformClick();
            // Both end pixels are inside, so dragging from (10,10) to (109,59) gives a 100x50
            // rectangle.
            v.Drag(10, 10, 109, 59);
            Assert.Equal(new Rectangle(10, 10, 100, 50), rects.Single());
            Assert.True(v.Revealed(10, 10) && v.Revealed(109, 59));
            Assert.False(v.Revealed(110, 60) || v.Revealed(9, 9));
            RLEBitmap saved = RLEBitmap.fromThreshold(v.FogOfWar.MaskMarker, false);
            // The thresholded mask covers exactly 5000 pixels, so nothing outside the rectangle
            // was revealed.
            Assert.Equal(100 * 50, saved.Area);
            v.fowStartPaintChange(true, 20);
            Assert.NotEqual(Cursors.No, v.Cursor);                 // the round brush cursor
            // A brush stroke along y = 200 with size 20 reveals y 205 but not y 215.
            v.Drag(200, 200, 260, 200);
            Assert.True(v.Revealed(230, 205) && !v.Revealed(230, 215));
            v.fowHidePolygon(new[] { new Point(220, 190), new Point(240, 190), new Point(230, 220) });
            Assert.False(v.Revealed(230, 200));
            v.Menu("Alles zeigen").PerformClick();
            Assert.True(v.Revealed(0, 0) && v.Revealed(399, 299));
            v.Menu("Bereich verstecken...").PerformClick();
            v.Drag(10, 10, 19, 19);
            Assert.False(v.Revealed(15, 15));
            // setMask copies a whole mask into another Selection of the same size.
            Selection copy = new Selection(400, 300);            // a whole mask taken over (as a client does)
            copy.setMask(v.FogOfWar.MaskMarker);
            Assert.True(copy.isVisible(new Point(300, 200)) && !copy.isVisible(new Point(15, 15)));
            v.Menu("Alles verstecken").PerformClick();
            Assert.False(v.Revealed(300, 200));
        }

        [Fact]
        public void MarkersArePlacedSelectedMovedDroppedAndDeleted()
        {
            Viewer v = new Viewer();
            Form f = new Form { ClientSize = v.Size };
            f.Controls.Add(v);
            f.Show();
            List<string> events = new List<string>();
            v.OnMarkerAdded += m => events.Add("added");
            v.OnMarkerMoved += m => events.Add("moved " + m.Coord.X + "," + m.Coord.Y);
            v.OnMarkerSelected += m => events.Add("selected " + (m == null ? "none" : m.MarkerStyle.ToString()));
            v.OnMarkerDeleted += m => events.Add("deleted");
            // The menu item starts placing a crosshair marker, which the mouse move positions and
            // the click sets down.
            v.Menu("X").PerformClick();
            v.Mouse("move", 50, 60);
            v.Click(50, 60);
            Marker x = v.getActiveMarker();
            Assert.Equal(Marker.Style.CrossHairs, x.MarkerStyle);
            // Events come in the order added, selected, moved.
            Assert.Equal(new[] { "added", "selected CrossHairs", "moved 50,60" }, events);
            Assert.True(near(v.Render(), 50, 60, x.Col, 1));

            Data data = new Data();
            Marker door = new LineMarker(new Point(200, 100), new Point(200, 200), Color.Blue) { Data = data };
            v.addMarker(door);
            v.cleanUp();
            v.Click(50, 60);                                    // selecting another marker tells the data
            v.Mouse("down", 201, 180, MouseButtons.Right);      // the door's own context menu
            // The first call, false, comes from the click on the X marker, and the second, true,
            // from the right click on the door.
            Assert.Equal(new[] { false, true }, data.calls);
            Assert.True(data.menu.Visible);
            data.menu.Close();
            Bitmap tex = new Bitmap(12, 12);
            using (Graphics g = Graphics.FromImage(tex)) g.Clear(Color.Magenta);
            v.addMarker(new ImageMarker(tex) { Coord = new Point(350, 40) });
            v.cleanUp();
            Bitmap shot = v.Render();
            Assert.True(near(shot, 200, 150, Color.Blue, 1) && near(shot, 350, 40, Color.Magenta, 0));

            events.Clear();
            v.Drag(50, 60, 80, 90);                             // drag the X marker
            Assert.Equal(new Point(80, 90), x.Coord);
            Marker dropped = new Marker(Marker.Style.Square, Color.Green, 10);
            // The drop point is converted from control to screen coordinates, so it lands on
            // control point (300,250).
            v.DropMarker(dropped, f.PointToScreen(v.Location).X + 300, f.PointToScreen(v.Location).Y + 250);
            Assert.Equal(new Point(300, 250), dropped.Coord);
            Assert.Contains("added", events);
            v.Mouse("down", 80, 90, MouseButtons.Right);        // a marker without data gets the control's marker menu
            // The control's own marker menu is private, so reflection reads it.
            ContextMenuStrip markerMenu = (ContextMenuStrip)typeof(ImageViewerControl).GetField("markerMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(v);
            Assert.True(markerMenu.Visible);
            // The first item deletes the active marker, leaving none selected.
            markerMenu.Items[0].PerformClick();
            markerMenu.Close();
            Assert.Contains("deleted", events);
            Assert.Null(v.getActiveMarker());
            int cleared = 0;
            v.OnAllMarkersCleared += m => cleared++;
            v.Menu("Alle löschen").PerformClick();
            Assert.Equal(1, cleared);
            Assert.False(near(v.Render(), 300, 250, Color.Green, 2));
            f.Close();
        }

        [Fact]
        public void PolygonsArePaintedClicksAndVisibilityRequestsReachTheCaller()
        {
            Viewer v = new Viewer();
            Point[] ready = null;
            // The handler gets a pointer to the clicked point, may change it in place, and rejects
            // it by returning false. Here X is rounded down to tens and X 0 is rejected: (11,10)
            // becomes (10,10), (5,50) is dropped, (52,12) becomes (50,12) and (48,48) becomes
            // (40,48).
            unsafe { v.OnPointToBeAddedToPoly += p => { p->X = p->X / 10 * 10; return p->X != 0; }; }
            v.OnPolygonReady += poly => ready = poly;
            v.startPaintingPolygon(Color.Blue);
            v.Click(11, 10); v.Click(5, 50); v.Click(52, 12); v.Click(48, 48);
            // The right click finishes the polygon, which repeats its first point at the end.
            v.Click(1, 1, MouseButtons.Right);
            Assert.Equal(new[] { new Point(10, 10), new Point(50, 12), new Point(40, 48), new Point(10, 10) }, ready);
            KeyValuePair<Point[], Color>[] others = { new KeyValuePair<Point[], Color>(ready, Color.Red) };
            v.setOtherPolygons(ref others);
            v.cancelPaintingPolygon();
            // The test expects the edge from (10,10) to (50,12) to be drawn in (128,0,0) at its
            // middle.
            Assert.True(near(v.Render(), 30, 11, Color.FromArgb(128, 0, 0), 1));
            Point clicked = Point.Empty;
            // A click that hits no marker or tool is reported with its image point.
            v.OnUnhandledClick += (s, e, p) => clicked = p;
            v.Click(120, 130);
            Assert.Equal(new Point(120, 130), clicked);
            // The handler returns the triangle (300,200), (340,200), (300,240) for the moved
            // marker; the fog is revealed inside it, so (305,205) is revealed and (295,195) is
            // not.
            v.OnVisibilityRequest += p => new[] { p, new Point(p.X + 40, p.Y), new Point(p.X, p.Y + 40) };
            v.addMarker(new Marker(Marker.Style.Circle));
            v.Mouse("move", 300, 200);
            Assert.True(v.Revealed(305, 205) && !v.Revealed(295, 195));
        }

        [Fact]
        public void BeaconsAreAnnouncedAndAnimated()
        {
            Viewer v = new Viewer();
            object got = null;
            v.OnNewBeacon += b => got = b;
            v.fowChangeAll(true);
            // Setting a beacon raises OnNewBeacon and restarts BeaconStart.
            v.Beacon = new ImageViewerControl.BeaconType(new Point(100, 100), "Bob", Color.Lime);
            Assert.Equal("Bob", ((ImageViewerControl.BeaconType)got).Name);
            Assert.True((DateTime.Now - v.BeaconStart).TotalSeconds < 1);
            Bitmap first = v.Render();
            // The wait lets the animation move on, so some pixel around the beacon differs between
            // the two renders.
            System.Threading.Thread.Sleep(300);
            Bitmap later = v.Render();
            Assert.True(near(first, 100, 100, Color.Lime, 40));
            bool changed = false;
            for (int x = 60; x < 140 && !changed; x++)
                for (int y = 60; y < 140 && !changed; y++)
                    changed = first.GetPixel(x, y) != later.GetPixel(x, y);
            Assert.True(changed);
        }

        [Fact]
        public void SlaveMirrorsItsMastersImageFogMarkersAndZoom()
        {
            Viewer master = new Viewer();
            using (Graphics g = Graphics.FromImage(master.Image)) g.Clear(Color.Yellow);
            // Only the left half of the image, x below 200, is revealed.
            master.FogOfWar.addRect(new Rectangle(0, 0, 200, 300));
            master.addMarker(new Marker(Marker.Style.Square, Color.Blue, 10) { Coord = new Point(100, 100) });
            master.addMarker(new Marker(Marker.Style.Square, Color.Red, 10) { Coord = new Point(300, 100) });
            master.cleanUp();
            Viewer slave = new Viewer { Size = new Size(200, 100) };
            slave.setMaster(master);
            Assert.Same(master.Image, slave.Image);
            // Slave pixel (50,50) shows image (150,100), which is revealed, and (150,50) shows
            // image (250,100), which is hidden.
            Bitmap s = slave.Render();                          // slave centre (100,50) shows image point (200,150)
            Assert.True(near(s, 50, 50, Color.Yellow, 0));     // revealed
            Assert.True(near(s, 150, 50, Color.FromArgb(16, 16, 24), 0));  // hidden is opaque for players
            Assert.True(near(master.Render(), 300, 150, Color.FromArgb(135, 135, 12), 0)); // half for the master
            master.Center = new Point(100, 100);
            s = slave.Render();
            Assert.True(near(s, 100, 50, Color.Blue, 6));      // a revealed marker is shown
            master.Center = new Point(300, 100);
            Assert.False(near(slave.Render(), 100, 50, Color.Red, 6));    // one in the fog is not
            // At zoom 2 around x 120, the blue marker at x 100 appears at 100 + (100 − 120) × 2 =
            // 60 in the slave.
            master.ZoomFactor = 2;
            master.Center = new Point(120, 100);
            s = slave.Render();
            Assert.True(near(s, 60, 50, Color.Blue, 6) && !near(s, 80, 50, Color.Blue, 3));  // the master's zoom
            Point clicked = Point.Empty;
            slave.OnUnhandledClick += (o, e, p) => clicked = p;
            slave.Drag(50, 50, 90, 50);                          // a slave neither pans nor changes the map, it reports clicks
            // The release at (90,50) maps to (120 + (90 − 100) / 2, 100) = (115,100) in the image.
            Assert.Equal(new Point(115, 100), clicked);
            Assert.Equal(new Point(120, 100), master.Center);
            // Calibration set on the master is read through the slave.
            master.CalibrationData = 4;
            Assert.True(slave.IsCalibrated && slave.CalibrationData == 4);
        }

        [Fact]
        public void FogLinesUpWithTheImageWhenTheViewCutsOnlyOneSideOfIt()
        {
            Viewer v = new Viewer { Size = new Size(200, 50) }, s = new Viewer { Size = new Size(200, 50) };
            s.setMaster(v);
            v.FogOfWar.addRect(new Rectangle(150, 120, 100, 50));
            v.ZoomFactor = 0.5;
            v.Center = new Point(200, 140);                     // the whole width, a strip of the height: the rect is at (75,15)-(125,40)
            // Pixels just inside the rectangle's corners must be white and pixels just outside
            // must not, in both the master and the slave.
            foreach (Bitmap b in new[] { v.Render(), s.Render() })
                Assert.True(near(b, 76, 16, Color.White, 0) && near(b, 123, 38, Color.White, 0) && !near(b, 73, 13, Color.White, 0) && !near(b, 126, 41, Color.White, 0));
        }
    }
}
