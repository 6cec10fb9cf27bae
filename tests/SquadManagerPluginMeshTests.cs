/*
 * Tests the navigation mesh tools, the mesh's visibility computation and the plug-in host. Helpers
 * drive NavigationMeshToolbox through reflection. mode sets its private mode enum by name, draw
 * hands it a closed polygon, call invokes private handlers, and painted counts overlay polygons by
 * colour; the asserts read blue as rooms, red as obstacles and white as portal candidates.
 * Visibility results are point arrays checked with a GraphicsPath hit test. The plug-in tests
 * build main windows and hosts, load the example plug-in or an in-test listener, and check what
 * the callback answers and how a throwing plug-in is reported.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ImageViewer;
using MeshManager;
using PluginManager;
using SquadManagerPluginInterfaces;
using Squad_Manager;
using Squad_Manager.Actors;
using Squad_Manager.UI;
using Xunit;

namespace Tests
{
    public class SquadManagerPluginMeshTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Corners in order around the rectangle, without repeating the first.
        /// </summary>
        private static PointF[] rect(float x0, float y0, float x1, float y1)
        {
            return new[] { new PointF(x0, y0), new PointF(x1, y0), new PointF(x1, y1), new PointF(x0, y1) };
        }

        private static bool sees(Point[] visibility, int x, int y)
        {
            // A null polygon, which the mesh returns for points in no room or inside an obstacle,
            // counts as seeing nothing.
            if (visibility == null) return false;
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddPolygon(visibility);
                return path.IsVisible(x, y);
            }
        }

        // the map tools as the user drives them: mode, drawn polygon (closed like the map closes it), clicks
        private static void mode(NavigationMeshToolbox t, string m)
        {
            FieldInfo f = typeof(NavigationMeshToolbox).GetField("m_mode", Private);
            // Enum.Parse is case sensitive here, so the mode strings must match the enum member
            // names exactly.
            f.SetValue(t, Enum.Parse(f.FieldType, m));
        }

        private static void draw(NavigationMeshToolbox t, params int[] xy)
        {
            List<Point> pts = new List<Point>();
            // The flat list is read as x, y pairs; an odd count makes xy[i + 1] throw.
            for (int i = 0; i < xy.Length; i += 2) pts.Add(new Point(xy[i], xy[i + 1]));
            pts.Add(pts[0]);
            typeof(NavigationMeshToolbox).GetMethod("newVisibilityPolygon", Private).Invoke(t, new object[] { pts.ToArray() });
        }

        private static void call(NavigationMeshToolbox t, string method, params object[] args)
        {
            typeof(NavigationMeshToolbox).GetMethod(method, Private).Invoke(t, args);
        }

        private static int painted(NavigationMeshToolbox t, Color c)
        {
            // Each overlay polygon is kept with its colour; counting one colour tells how many
            // rooms, obstacles or candidates the toolbox accepted.
            var paint = (KeyValuePair<Point[], Color>[])typeof(NavigationMeshToolbox).GetField("m_polyPaint", Private).GetValue(t);
            return Array.FindAll(paint, p => p.Value == c).Length;
        }

        [Fact]
        public void MapToolsBuildRoomsAndADoorThatChangesWhatTheOtherRoomSees()
        {
            ImageViewerControl layout = new ImageViewerControl();
            List<Marker> added = new List<Marker>();
            // Records markers the toolbox adds to the map, so the door marker can be found later.
            layout.OnMarkerAdded += m => added.Add(m);
            using (NavigationMeshToolbox t = new NavigationMeshToolbox(layout))
            {
                bool ready = false;
                t.OnMeshManagerReady += delegate { ready = true; };
                mode(t, "ROOM");
                draw(t, 0, 0, 100, 0, 100, 100, 0, 100);
                draw(t, 100, 0, 200, 0, 200, 100, 100, 100);
                draw(t, 50, 50, 150, 50, 150, 150, 50, 150);                   // overlaps both: refused
                // Only the two side-by-side rooms are accepted.
                Assert.Equal(2, painted(t, Color.Blue));
                // A refused shape leaves a message in the info label.
                Assert.Contains("nicht übernommen", ((Label)typeof(NavigationMeshToolbox).GetField("lblInfo", Private).GetValue(t)).Text);
                mode(t, "HOLE");
                // The obstacle lies inside the right room.
                draw(t, 140, 40, 160, 40, 160, 60, 140, 60);
                Assert.Equal(1, painted(t, Color.Red));
                mode(t, "DOOR");
                // Shared room edges are painted white; here the only one is x = 100 from y 0 to
                // 100.
                call(t, "showPortalCandidates");
                Assert.Equal(1, painted(t, Color.White));                       // the one shared edge
                // A click at (101, 50), next to that edge, picks it as the door, so it is no
                // longer shown as a candidate.
                call(t, "checkSelection", layout, null, new Point(101, 50));
                Assert.Equal(0, painted(t, Color.White));
                // Building the environment raises the ready event and adds the door marker.
                call(t, "createEnvironment");

                Assert.True(ready);
                LineMarker door = (LineMarker)added.Find(m => m.Data is DoorMarkerData);
                Assert.Equal(DoorMarkerData.closedDoorColor, door.Col);
                // From (180, 20) in the right room, the closed door hides (50, 50) in the left
                // one.
                Assert.False(sees(t.Manager.getVisibilityPolygon(new Point(180, 20)), 50, 50));
                ((DoorMarkerData)door.Data).togglePortalWithVisibility();
                Assert.Equal(DoorMarkerData.openedDoorColor, door.Col);
                Point[] open = t.Manager.getVisibilityPolygon(new Point(180, 20));
                Assert.True(sees(open, 50, 50));
            }
        }

        [Fact]
        public void VisibilityPassesOpenPortalsOnlyAndStopsAtObstacles()
        {
            MeshManager.MeshManager mesh = new MeshManager.MeshManager(0.5);
            // Three rooms side by side, each 100 wide, sharing edges at x = 100 and x = 200.
            int a = mesh.addRoom(rect(0, 0, 100, 100)), b = mesh.addRoom(rect(100, 0, 200, 100)), c = mesh.addRoom(rect(200, 0, 300, 100));
            mesh.addObstacle(b, rect(140, 40, 160, 60));
            // false gives a locked door between the first two rooms; the true below gives an open
            // passage between the last two.
            MeshPortal door = mesh.addPortal(a, b, new PointF(100, 0), new PointF(100, 100), false);
            mesh.addPortal(b, c, new PointF(200, 100), new PointF(200, 0), true);
            Point eye = new Point(50, 50);

            Assert.False(sees(mesh.getVisibilityPolygon(eye), 120, 20));       // closed door
            door.unlock();
            Point[] seen = mesh.getVisibilityPolygon(eye);
            Assert.True(sees(seen, 120, 20));
            Assert.True(sees(seen, 250, 10));                                   // and on through the open passage
            // Seen from (50, 50), the point (180, 50) lies on the same line y = 50 behind the
            // obstacle spanning x 140 to 160.
            Assert.False(sees(seen, 180, 50));                                  // behind the obstacle
            door.lockPortal();
            Assert.False(sees(mesh.getVisibilityPolygon(eye), 120, 20));
            Assert.Null(mesh.getVisibilityPolygon(new Point(150, 50)));          // inside the obstacle
            Assert.Null(mesh.getVisibilityPolygon(new Point(350, 50)));          // in no room
        }

        [Fact]
        public void ObstaclesMustLieWithinOneRoomAndPortalCandidatesNeedSharedCorners()
        {
            using (NavigationMeshToolbox t = new NavigationMeshToolbox(new ImageViewerControl()))
            {
                mode(t, "ROOM");
                draw(t, 0, 0, 100, 0, 100, 40, 40, 40, 40, 100, 0, 100);         // L-shaped room
                draw(t, 100, 0, 200, 0, 200, 40, 100, 40);                      // shares the edge (100,0)-(100,40)
                draw(t, 40, 40, 100, 40, 100, 70, 40, 70);                      // in the notch, shares one edge with the L
                draw(t, 200, 10, 260, 10, 260, 30, 200, 30);                    // touches, but shares no corners
                // All four rooms are accepted, including the one that touches the second room
                // along part of an edge.
                Assert.Equal(4, painted(t, Color.Blue));
                mode(t, "HOLE");
                draw(t, 55, 45, 70, 45, 70, 60, 55, 60);                        // inside the notch room
                draw(t, 10, 50, 30, 50, 30, 60, 10, 60);                        // inside the L
                draw(t, 30, 30, 50, 30, 50, 50, 30, 50);                        // across the L's inner corner: refused
                draw(t, 5, 5, 15, 5, 15, 15, 5, 15);                            // inside the L
                draw(t, 8, 8, 12, 8, 12, 12, 8, 12);                            // inside another obstacle: refused
                draw(t, 0, 70, 20, 70, 20, 80, 0, 80);                          // on the L's border: refused
                // Three of the six obstacles are accepted.
                Assert.Equal(3, painted(t, Color.Red));
                mode(t, "PORTAL");
                call(t, "showPortalCandidates");
                Assert.Equal(2, painted(t, Color.White));                       // L-room 2 and L-notch
            }
        }

        [Fact]
        public void HostLoadsTheExampleAndTheCallbackAnswersFromTheActors()
        {
            // The example plug-in is copied into the plugins folder under the root directory,
            // overwriting an earlier copy, before the host loads from there.
            string plugins = Path.Combine(Form1.getRootDir(), "plugins");
            Directory.CreateDirectory(plugins);
            File.Copy(Path.Combine(Form1.getRootDir(), "ExamplePlugin.dll"), Path.Combine(plugins, "ExamplePlugin.dll"), true);
            using (Form1 form = new Form1())
            {
                CharManager anna = new CharManager(new Character("Anna", Character.Race.NORM));
                CharManager bob = new CharManager(new Character("Bob", Character.Race.NORM));
                form.addActor(anna);
                form.addActor(bob);
                // Invokes the main window's box click handler to select the first character, which
                // the callback then reports as selected.
                typeof(Form1).GetMethod("box_BoxClicked", Private).Invoke(form, new object[] { anna.Box, null });

                PluginHost host = new PluginHost();
                // loadPlugins returns how many plug-ins it loaded: only the copied example.
                Assert.Equal(1, host.loadPlugins());
                host.addActor(anna);
                host.addActor(bob);
                ISquadManagerPlugin plugin = host.Plugins[0];
                Assert.False(string.IsNullOrEmpty(host.getName(plugin)));
                UserControl ui = host.getUI(plugin);

                Assert.Equal("Anna", host.GetSelectedCharacter().Name);
                Assert.Equal(new[] { "Anna", "Bob" }, host.GetAllCharacters().ConvertAll(c => c.Name).ToArray());
                Assert.Equal(-1f, host.GetDistanceBetweenCharacters(host.GetAllCharacters()[0], host.GetAllCharacters()[1])); // no markers on the map
                anna.setMarker(new Marker(Marker.Style.Square, Color.Red, 10));
                bob.setMarker(new Marker(Marker.Style.Square, Color.Blue, 10) { Coord = new Point(30, 40) });
                Assert.Equal(-1f, host.GetDistanceBetweenCharacters(host.GetAllCharacters()[0], host.GetAllCharacters()[1])); // map not calibrated
                Assert.Null(host.GetClosestCharacter(host.GetAllCharacters()[0]));
                // Ask is called by reflection because the plug-in interface has no such member;
                // the Listener below implements the interface without it.
                string answer = (string)plugin.GetType().GetMethod("Ask").Invoke(plugin, null);
                Assert.Contains("Ausgewählt: Anna", answer);
                Assert.Contains("Alle: Anna, Bob", answer);
                Assert.Matches("Würfel: [1-6]", answer);

                anna.InvokeOnActorGlitched(true, "Test");                       // forwarded to the plug-in
                Assert.Contains("Anna: kritischer Patzer (Test)", ui.Controls[0].Text);
                // Damage up to the full track size goes past it and raises the damage event the
                // plug-in writes into its UI.
                anna.C.setDamage(anna.C.getDamageBoxes(false), 0, 2);           // overflow
                Assert.Contains("Anna: Schaden", ui.Controls[0].Text);
            }
        }

        /// <summary>
        /// Records glitch events as name and context, or throws when Throws is set, to check that
        /// one failing plug-in doesn't stop the others.
        /// </summary>
        private class Listener : ISquadManagerPlugin
        {
            public bool Throws;
            public List<string> Heard = new List<string>();
            public string GetLocalizedName(System.Globalization.CultureInfo culture) { return "Listener"; }
            public UserControl GetUI() { return null; }
            public void ReceiveCallbackInterface(ISquadManagerPluginCallback cb) { }
            public bool EventDamageSuffered(ISquadManagerCharacterInterface actor) { return false; }
            public bool EventGlitchHappened(ISquadManagerCharacterInterface actor, bool critical, string context)
            {
                if (Throws) throw new InvalidOperationException("kaputt");
                Heard.Add(actor.Name + " " + context);
                return false;
            }
        }

        [Fact]
        public void APlugInThatThrowsIsReportedAndTheOthersStillHearTheEvent()
        {
            using (Form1 form = new Form1())
            {
                CharManager anna = new CharManager(new Character("Anna", Character.Race.NORM));
                PluginHost host = new PluginHost();
                Listener listener = new Listener();
                // The throwing listener comes first, so the second hears the event only if the
                // host goes on after the exception.
                host.Plugins.AddRange(new[] { new Listener { Throws = true }, listener });
                host.addActor(anna);
                anna.InvokeOnActorGlitched(false, "Test");
                Assert.Equal(new[] { "Anna Test" }, listener.Heard);
                // The error shows in the main window's status label with the plug-in's localized
                // name and the exception message.
                Assert.Contains("Plug-in Listener: kaputt", ((ToolStripStatusLabel)typeof(Form1).GetField("statusLabel", Private).GetValue(form)).Text);
            }
        }
    }
}
