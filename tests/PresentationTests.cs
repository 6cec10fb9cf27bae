/*
 * Drives Squad Manager's presentation end to end over loopback. Each test starts Form1 with a
 * 200x100 floorplan, a revealed rectangle and one marker. It then starts the PresentationServer
 * singleton on a fresh port through the menu and connects either a RemoteViewerMain or a bare
 * NetworkingClient to it. Private members are reached by reflection and UI handlers are called
 * directly, while pump keeps the Windows Forms message loop turning until the network side has
 * caught up. Every test runs inside noDialogs, so any modal box that comes up is closed and fails
 * the test. Tests share PresentationServer.Instance and the viewer's static instance, so present
 * must run before connect, and quit must reset the viewer before the next one is made.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using ImageViewer;
using Squad_Manager.Actors;
using Squad_Manager.Technical;
using Squad_Manager.UI;
using SquadManagerRemoteViewer;
using Xunit;
using static Tests.SquadManagerStart;

namespace Tests
{
    // presenting the map from Squad Manager (PresentationServer, Form1's Präsentation menu) to the RemoteViewer on 127.0.0.1
    [Collection("SquadManager")]
    public class PresentationTests
    {
        /// <summary>
        /// Binding flags that find a member whatever its visibility and whether it is static, so
        /// call and the reflection look-ups below reach private handlers and fields.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// One temporary folder per test run for the config, floorplan and sound files; the GUID
        /// keeps repeated runs from sharing files.
        /// </summary>
        static readonly string s_dir = Path.Combine(Path.GetTempPath(), "sm-present-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Invokes a method by name, private ones included; GetMethod with a name alone throws if
        /// that name is overloaded on the type.
        /// </summary>
        static void call(object o, string method, params object[] args) { o.GetType().GetMethod(method, Any).Invoke(o, args); }

        /// <summary>
        /// Waits up to the given seconds for the condition, pumping the message loop every 20 ms so
        /// work posted to the UI thread and form timers can run meanwhile.
        /// </summary>
        static bool pump(Func<bool> condition, int seconds = 10)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
            // Returns the condition's final value, not a time-out flag, so a condition met on the
            // last check still passes, and a caller can expect false.
            return condition();
        }

        static int freePort()
        {
            // Port 0 lets the OS pick an unused loopback port; the listener is stopped at once so
            // the server under test can bind that port afterwards.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary> Runs the job while a timer closes any modal dialog (none may come up); fails if one did. </summary>
        static void noDialogs(Action job)
        {
            // Titles of each modal form the timer had to close; a non-empty list makes the
            // assertion at the end fail and shows which dialogs appeared.
            var seen = new List<string>();
            // A Windows Forms timer ticks on the UI thread, so it also fires inside a modal
            // dialog's own message loop or pump's DoEvents and can close a dialog that would
            // otherwise block the job.
            var t = new System.Windows.Forms.Timer { Interval = 50 };
            t.Tick += delegate
            {
                // ToList takes a snapshot because closing a form changes Application.OpenForms
                // while it is being walked.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible).ToList())
                {
                    seen.Add(open.Text);
                    open.Close();
                }
            };
            t.Start();
            // The timer is stopped and disposed even when the job throws, so it can't close forms
            // in later tests.
            try { job(); } finally { t.Stop(); t.Dispose(); }
            Assert.Empty(seen);
        }

        /// <summary> Form1 as Main starts it with a 200x100 floorplan, a revealed area and a marker, presenting from the menu on a free port. </summary>
        static Form1 present(string password, out int port)
        {
            // Config goes under the run's own folder, so each run starts from fresh settings.
            Form1 f = startForm1(Path.Combine(s_dir, "cfg"));
            string plan = Path.Combine(s_dir, "plan.png");
            // A blank bitmap is enough; the tests check the size, fog and markers, not pixels.
            using (Bitmap b = new Bitmap(200, 100))
                b.Save(plan);
            Assert.True(f.loadFloorplan(plan));
            ImageViewerControl map = f.getMasterLayout();
            // Reveals the rectangle from (10,10) to (70,60): the first test expects (20,20)
            // visible and (150,80) still fogged at the player.
            map.FogOfWar.addRect(new Rectangle(10, 10, 60, 50));
            // The single marker at (30,30); connect waits for exactly one marker, and the first
            // test drags this one.
            map.addMarker(new Marker(Marker.Style.Circle, Color.Red, 10) { Coord = new Point(30, 30) });
            map.cleanUp();

            // Password and port are set on the singleton before the menu click, which starts
            // listening with these values; a second click on the same item stops it.
            PresentationServer.Instance.Password = password;
            PresentationServer.Instance.Port = port = freePort();
            field<ToolStripMenuItem>(f, "menuPresent").PerformClick();
            Assert.True(PresentationServer.Instance.IsListening);
            return f;
        }

        /// <summary> The player's RemoteViewer connected to 127.0.0.1 as its connect dialog does it; returns the viewer's network client. </summary>
        static NetworkingClient connect(int port, string user, string password, out RemoteViewerMain viewer)
        {
            typeof(RemoteViewerMain).GetField("instance", Any).SetValue(null, null);    // one viewer per process, as when the program starts
            viewer = new RemoteViewerMain();
            viewer.Show();
            Type serverType = typeof(RemoteViewerMain).Assembly.GetType("Squad_Manager.General.Server");  // 004's MeshComm.cs, linked
            // The third argument is the user name that reaches the master, for example as the
            // beacon name checked in the first test.
            object s = Activator.CreateInstance(serverType, user + "@127.0.0.1", "127.0.0.1", user);
            serverType.GetField("Password").SetValue(s, password);
            // Port is a uint property, so the int is cast; SetValue with a boxed int would throw.
            serverType.GetProperty("Port").SetValue(s, (uint)port);
            call(viewer, "connectToServer", s);
            // The viewer's client for the master layout, read only after connectToServer has run.
            NetworkingClient c = field<NetworkingClient>(viewer, "layoutMaster");
            // Waits until both the floorplan and the one marker from present have arrived, so each
            // test starts from a synchronised map.
            Assert.True(pump(() => c.Image != null && c.getAllMarkers().Length == 1));
            return c;
        }

        /// <summary> The player closes the viewer (which disconnects); the next start is a new program. </summary>
        static void quit(RemoteViewerMain viewer)
        {
            viewer.Close();
            // Clearing the static instance lets the next connect create a fresh RemoteViewerMain.
            typeof(RemoteViewerMain).GetField("instance", Any).SetValue(null, null);
        }

        static MouseEventArgs mouse(ImageViewerControl map, Point image)
        {
            // Maps an image coordinate to control coordinates with the private toScreen(Point), so
            // the synthetic events hit that image point whatever the zoom or scroll; the explicit
            // parameter types select that signature.
            Point p = (Point)typeof(ImageViewerControl).GetMethod("toScreen", Any, null, new[] { typeof(Point) }, null).Invoke(map, new object[] { image });
            // One left click with no wheel delta.
            return new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
        }

        [Fact]
        public void PresentingShowsMapFogAndDraggedMarkerToThePlayerWhoseBeaconShowsOnTheMasterMap()
        {
            // Covers image size, fog, a marker drag, a beacon sent back by the player, and that
            // stopping releases the port.
            noDialogs(() =>
            {
                int port;
                using (Form1 f = present("geheim", out port))
                {
                    RemoteViewerMain viewer;
                    NetworkingClient c = connect(port, "Anna", "geheim", out viewer);
                    Assert.Equal(new Size(200, 100), c.Image.Size);
                    Assert.True(c.FogOfWar.isVisible(new Point(20, 20)));
                    Assert.False(c.FogOfWar.isVisible(new Point(150, 80)));

                    // the game master drags the marker on the master map
                    ImageViewerControl map = f.getMasterLayout();
                    // Down on the marker at (30,30), move and up at (50,40); the handlers are
                    // called directly with the control as sender, as there is no real mouse input.
                    call(map, "ImageViewerControl_MouseDown", map, mouse(map, new Point(30, 30)));
                    call(map, "ImageViewerControl_MouseMove", map, mouse(map, new Point(50, 40)));
                    call(map, "ImageViewerControl_MouseUp", map, mouse(map, new Point(50, 40)));
                    // Index 0 is the only marker, so its new coordinate shows the drag was sent to
                    // the player.
                    Assert.True(pump(() => c.getAllMarkers()[0].Coord == new Point(50, 40)));

                    // the player clicks: a beacon in the player's colour (changed in the viewer) shows on the master map
                    var beacons = new List<ImageViewerControl.BeaconType>();
                    // OnNewBeacon hands over an object; it is cast to BeaconType to record name,
                    // colour and coordinate.
                    map.OnNewBeacon += b => beacons.Add((ImageViewerControl.BeaconType)b);
                    object server = field<object>(viewer, "currentServer");
                    // The colour is set on the viewer's current server entry, and the beacon must
                    // carry it.
                    server.GetType().GetProperty("Col").SetValue(server, Color.Magenta);
                    ImageViewerControl slave = field<ImageViewerControl>(viewer, "layout");
                    // A mouse-up on the viewer's own layout at (40,25) is what sends the beacon.
                    call(slave, "ImageViewerControl_MouseUp", slave, mouse(slave, new Point(40, 25)));
                    Assert.True(pump(() => beacons.Count == 1));
                    Assert.Equal("Anna", beacons[0].Name);
                    Assert.Equal(Color.Magenta.ToArgb(), beacons[0].Col.ToArgb());
                    Assert.Equal(new Point(40, 25), beacons[0].Coord);

                    quit(viewer);
                    field<ToolStripMenuItem>(f, "menuPresent").PerformClick();    // stop presenting
                    Assert.False(PresentationServer.Instance.IsListening);
                    // A connection attempt after stopping must be refused, which shows the
                    // listening socket was closed.
                    Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
                }
            });
        }

        [Fact]
        public void CharacterMarkerRenamedOrRecolouredOnTheMasterChangesAtThePlayer()
        {
            noDialogs(() =>
            {
                int port;
                using (Form1 f = present("pw", out port))
                {
                    RemoteViewerMain viewer;
                    NetworkingClient c = connect(port, "Anna", "pw", out viewer);
                    CharManager ratte = new CharManager(new Character("Ratte", Character.Race.NORM));
                    f.addActor(ratte);
                    ratte.setMarker(new Marker(Marker.Style.Square, Color.Blue, 12) { Coord = new Point(40, 20) });
                    f.getMasterLayout().cleanUp();
                    // The marker reaches the player under the character's name, so the rename
                    // below has a known starting point.
                    Assert.True(pump(() => c.getAllMarkers().Any(m => m.Name == "Ratte")));

                    ratte.C.Name = "Rigger Ratte";                                   // the marker repaints with the new name
                    ratte.getMarker().Col = Color.Green;                             // as the character sheet's signature colour does
                    // Name and colour changes reach the player once repaintMarker is called; the
                    // wait checks both on the same marker.
                    f.getMasterLayout().repaintMarker(ratte.getMarker());
                    Assert.True(pump(() => c.getAllMarkers().Any(m => m.Name == "Rigger Ratte" && m.Col.ToArgb() == Color.Green.ToArgb())));
                    quit(viewer);
                }
            });
        }

        [Fact]
        public void StatusWindowListsAndKicksPlayersAndRestartsWithNewPasswordAndPort()
        {
            // the public-address look-ups go to a closed port on this machine, never outside
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:9");
            noDialogs(() =>
            {
                int port;
                using (Form1 f = present("alt", out port))
                {
                    PresentationServer ps = PresentationServer.Instance;
                    string kicked = null;
                    // Connects as Anna without a viewer window; the server counts her once
                    // NumberClients reaches 1.
                    NetworkingClient anna = new NetworkingClient("127.0.0.1", "Anna", "alt", port);
                    // The disconnection message is kept so the kick can be seen from the client's
                    // side.
                    anna.OnDisconnection += m => kicked = m;
                    anna.provideImageCache(new ImageCache());
                    Assert.True(pump(() => ps.NumberClients == 1));

                    field<ToolStripMenuItem>(f, "menuNetworkStatus").PerformClick();
                    NetworkStatusWindow w = Application.OpenForms.OfType<NetworkStatusWindow>().Single();
                    ListBox list = field<ListBox>(w, "listClients");
                    // The window fills its list asynchronously, hence the wait for the single
                    // entry.
                    Assert.True(pump(() => list.Items.Count == 1));
                    Assert.Equal("Anna", list.Items[0]);
                    // without internet the public-address look-up ends in the window's own status
                    string noInternet = new ResourceManager("Squad_Manager.UI.Messages", typeof(Form1).Assembly).GetString("Network_Status_NoInternet");
                    // Allows up to 30 s because the address look-up has to fail through the proxy
                    // set above before the warning appears on textIPs.
                    Assert.True(pump(() => field<ErrorProvider>(w, "warningProvider").GetError(field<TextBox>(w, "textIPs")) == noInternet, 30));

                    list.SelectedIndex = 0;
                    field<Button>(w, "btnKick").PerformClick();
                    // A kick must show in three places: Anna's disconnect event, the window's list
                    // and the server's client count.
                    Assert.True(pump(() => kicked != null && list.Items.Count == 0 && ps.NumberClients == 0));

                    int port2 = freePort();
                    field<TextBox>(w, "textPassword").Text = "neu";
                    w.Port = port2;
                    // OK applies the new password and port; the server must be listening again
                    // with both values.
                    field<Button>(w, "btnOK").PerformClick();
                    Assert.Equal("neu", ps.Password);
                    Assert.Equal(port2, ps.Port);
                    Assert.True(ps.IsListening);
                    NetworkingClient bert = new NetworkingClient("127.0.0.1", "Bert", "neu", port2);
                    bert.provideImageCache(new ImageCache());
                    // Bert logs in with the new password on the new port, which shows the restart
                    // used both.
                    Assert.True(pump(() => ps.NumberClients == 1 && ps.getClientName(0) == "Bert"));

                    field<ToolStripMenuItem>(f, "menuNetworkStatus").PerformClick();
                    field<Button>(Application.OpenForms.OfType<NetworkStatusWindow>().Single(), "btnCloseServer").PerformClick();    // "Präsentation beenden"
                    Assert.False(ps.IsListening);
                    Assert.Empty(Application.OpenForms.OfType<NetworkStatusWindow>());
                    // The clients are disposed only after the server has stopped.
                    anna.Dispose();
                    bert.Dispose();
                }
            });
        }

        [Fact]
        public void ImageShownWithDecorationThenTheFloorplanAgain()
        {
            noDialogs(() =>
            {
                int port;
                using (Form1 f = present("pw", out port))
                {
                    RemoteViewerMain viewer;
                    NetworkingClient c = connect(port, "Anna", "pw", out viewer);
                    Bitmap handout = new Bitmap(30, 40);
                    PresentationServer.Instance.showImageAtClients(handout);    // what "Bild zeigen..." does with the chosen file
                    // Picks the menu entry whose Tag is HEAVY; each item of that menu needs a
                    // DecorationLevel tag or the cast throws.
                    field<ToolStripMenuItem>(f, "menuDecoration").DropDownItems.Cast<ToolStripItem>()
                        .Single(i => (DecorationLevel)i.Tag == DecorationLevel.HEAVY).PerformClick();
                    // The handout is 30x40, so its size tells it apart from the 200x100 floorplan.
                    Assert.True(pump(() => c.Image.Size == handout.Size && c.Decoration == DecorationLevel.HEAVY));

                    field<ToolStripMenuItem>(f, "menuShowFloorplan").PerformClick();
                    // Showing the floorplan again resets decoration to NONE and restores the one
                    // marker.
                    Assert.True(pump(() => c.Image.Size == new Size(200, 100) && c.Decoration == DecorationLevel.NONE && c.getAllMarkers().Length == 1));
                    quit(viewer);
                }
            });
        }

        [Fact]
        public void SoundIsAskedForByThePlayerSentPlayedLoopedAndStoppedAndTooLargeOnesStayHome()
        {
            noDialogs(() =>
            {
                int port;
                using (Form1 f = present("pw", out port))
                {
                    RemoteViewerMain viewer;
                    connect(port, "Anna", "pw", out viewer);
                    CustomDataHandler handler = field<CustomDataHandler>(viewer, "dataHandler");
                    // The viewer's sound cache keyed by file name; every read below takes a lock
                    // on it.
                    Dictionary<string, byte[]> sounds = field<Dictionary<string, byte[]>>(handler, "sounds");
                    string wav = Path.Combine(s_dir, "door.wav");
                    // Writes a small PCM WAVE file with 800 zero data bytes that the viewer can
                    // load.
                    using (BinaryWriter w = new BinaryWriter(File.Create(wav)))
                    {
                        w.Write("RIFF".ToCharArray()); w.Write(36 + 800); w.Write("WAVEfmt ".ToCharArray());
                        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
                        w.Write("data".ToCharArray()); w.Write(800); w.Write(new byte[800]);
                    }

                    PresentationServer.Instance.playSoundAtClients(wav, true);    // what "Sound in Schleife abspielen..." does with the chosen file
                    // The viewer asks for the file it lacks and stores it under its file name; the
                    // stored bytes must match the file exactly.
                    Assert.True(pump(() => { lock (sounds) return sounds.ContainsKey("door.wav"); }));
                    Assert.Equal(File.ReadAllBytes(wav), sounds["door.wav"]);
                    // A non-null player means looping playback began; menuStopSound must set it
                    // back to null.
                    Assert.True(pump(() => field<SoundPlayer>(handler, "player") != null));
                    field<ToolStripMenuItem>(f, "menuStopSound").PerformClick();
                    Assert.True(pump(() => field<SoundPlayer>(handler, "player") == null));

                    string big = Path.Combine(s_dir, "big.wav");
                    using (FileStream s = File.Create(big))
                        s.SetLength(10 * 1024 * 1024);
                    PresentationServer.Instance.playSoundAtClients(big, false);
                    // The refusal shows in Form1's status label, naming the file.
                    Assert.Contains("big.wav", field<ToolStripStatusLabel>(f, "statusLabel").Text);
                    // Waits one second and expects the big file still missing at the viewer, so
                    // here pump returning false is the passing case.
                    Assert.False(pump(() => { lock (sounds) return sounds.ContainsKey("big.wav"); }, 1));
                    quit(viewer);
                }
            });
        }

        [Fact]
        public void CharacterFileSentByThePlayerBecomesAnActor()
        {
            noDialogs(() =>
            {
                int port;
                using (Form1 f = present("pw", out port))
                {
                    RemoteViewerMain viewer;
                    NetworkingClient c = connect(port, "Anna", "pw", out viewer);
                    string file = Path.Combine(s_dir, "ratte.sractor");
                    // Exports a character to an actor file whose text the player then sends.
                    new CharManager(new Character("Rigger Ratte", Character.Race.NORM)).exportActorToFile(file);
                    int before = f.getAllActors().Count;

                    c.sendActorToServer(File.ReadAllText(file));    // what the player's "Charakterdatei an den Server schicken..." sends
                    Assert.True(pump(() => f.getAllActors().Count == before + 1));
                    Assert.Equal("Rigger Ratte", f.getAllActors().Last().A.Name);
                    // The status label joins the sending player's name and the character's name.
                    Assert.Equal("Anna: Rigger Ratte", field<ToolStripStatusLabel>(f, "statusLabel").Text);
                    quit(viewer);
                }
            });
        }
    }
}
