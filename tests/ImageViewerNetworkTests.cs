/*
 * Starts a NetworkingServer and NetworkingClients over loopback TCP inside the test process, each
 * test on its own free port, with an ImageViewerControl as the server's master map. The clients
 * are checked to mirror the map, its fog, markers, zoom and handouts, and the tests cover login
 * refusals, kicking, beacons, custom data and transferred characters. Network work runs on other
 * threads, so every check polls with waitFor instead of asserting at once, and fields written by
 * callbacks are volatile or locked. Each test disposes its clients and stops the server in a
 * finally block, so sockets and threads are released even when an assert fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Threading;
using ImageViewer;
using Xunit;

namespace Tests
{
    public class ImageViewerNetworkTests
    {
        /// <summary>
        /// The lock is needed because the client can add or read images on its network threads
        /// while the test reads them.
        /// </summary>
        class Cache : IImageCache
        {
            public readonly Dictionary<string, Image> Images = new Dictionary<string, Image>();
            public void addImage(string name, Image img) { lock (Images) Images[name] = img; }
            public bool hasImage(string name) { lock (Images) return Images.ContainsKey(name); }
            public Image getImage(string name) { lock (Images) return Images[name]; }
        }

        /// <summary>
        /// Every handler sets Name last; it is volatile, so once a waiting test sees Name, it also
        /// sees the Data and Sender written before it.
        /// </summary>
        class Inbox : ICustomDataHandler, NetworkingServer.ICustomDataHandlerServer, ITransferredActorHandler
        {
            public volatile string Name, Xml, From;
            public byte[] Data;
            public TcpClient Sender;
            public void handleData(string messageName, byte[] messageData) { Data = messageData; Name = messageName; }
            public void handleServerData(string messageName, byte[] messageData, TcpClient sender) { Data = messageData; Sender = sender; Name = messageName; }
            public void handleActor(string xmlTree, string sourceClientName) { From = sourceClientName; Xml = xmlTree; }
        }

        /// <summary>a client and what it reported</summary>
        class Player
        {
            public NetworkingClient Client;
            public volatile bool Connected;
            public volatile string Disconnection;

            public Player(int port, string user, string pass, IImageCache cache = null)
            {
                Client = new NetworkingClient("127.0.0.1", user, pass, port);
                Client.OnConnectionChange += s => Connected = s == ConnectionState.CONNECTED;
                Client.OnDisconnection += m => Disconnection = m;
                // Each player gets a cache, a new empty one when none is passed.
                Client.provideImageCache(cache ?? new Cache());
            }
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms, about 5 seconds, then checks once more so that a
        /// condition met during the last wait still passes.
        /// </summary>
        static bool waitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        static int freePort()
        {
            // Port 0 lets the system choose a free port, which is read and released for the
            // server.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>a server presenting a master map (80x60, one revealed square, one marker), listening</summary>
        static NetworkingServer startServer(string pass, out ImageViewerControl master, out int port)
        {
            master = new ImageViewerControl { Size = new Size(200, 150) };
            Bitmap plan = new Bitmap(80, 60);
            using (Graphics g = Graphics.FromImage(plan))
                g.Clear(Color.SteelBlue);
            // The Tag is the name under which the client caches the image.
            plan.Tag = "plan.png";
            master.Image = plan;
            master.FogOfWar.addRect(new Rectangle(10, 10, 20, 20));
            master.addMarker(new Marker(Marker.Style.Circle, Color.Red, 12) { Coord = new Point(30, 20), Name = "Ork" });
            master.cleanUp();

            // The copy p exists because a lambda cannot capture an out parameter.
            int p = port = freePort();
            NetworkingServer server = new NetworkingServer(pass, port);
            server.setMaster(master);
            // Waits until the server accepts connections; each probe connection is closed at once.
            Assert.True(waitFor(() => { try { using (new TcpClient("127.0.0.1", p)) return true; } catch (SocketException) { return false; } }));
            return server;
        }

        static string message(string name)
        {
            // Reads the server's own localized text, so the comparison holds whatever culture the
            // test runs in.
            return new ResourceManager("ImageViewer.Messages", typeof(NetworkingServer).Assembly).GetString(name);
        }

        [Fact]
        public void ClientLogsInAndMirrorsImageFogMarkersAndChanges()
        {
            ImageViewerControl master;
            int port;
            NetworkingServer server = startServer("geheim", out master, out port);
            Cache cache = new Cache();
            Player alice = new Player(port, "Alice", "geheim", cache);
            try
            {
                NetworkingClient c = alice.Client;
                // A client is ready only once it is connected and holds both the image and the
                // single marker.
                Assert.True(waitFor(() => alice.Connected && c.Image != null && c.getAllMarkers().Length == 1));
                Assert.Equal(new[] { "Alice" }, server.getConnectedClients());
                Assert.Equal(new Size(80, 60), c.Image.Size);
                // The matching pixel colour shows that the image data itself arrived, not just its
                // size.
                Assert.Equal(Color.SteelBlue.ToArgb(), ((Bitmap)c.Image).GetPixel(5, 5).ToArgb());
                Assert.True(cache.hasImage("plan.png"));
                // The revealed square covers image points 10 to 29, so (15,15) is visible and
                // (50,50) is not.
                Assert.True(c.FogOfWar.isVisible(new Point(15, 15)));
                Assert.False(c.FogOfWar.isVisible(new Point(50, 50)));
                Marker m = c.getAllMarkers()[0];
                Assert.Equal(new Point(30, 20), m.Coord);
                Assert.Equal("Ork", m.Name);
                Assert.Equal(Color.Red.ToArgb(), m.Col.ToArgb());

                // later changes of the master and the client's view size travel too
                master.FogOfWar.addRect(new Rectangle(50, 40, 10, 10));
                master.ZoomFactor = 2.0;
                master.removeMarker(master.getAllMarkers()[0]);
                c.slaveSizeUpdated(new Size(300, 200));
                Assert.True(waitFor(() => c.FogOfWar.isVisible(new Point(55, 45)) && c.ZoomFactor == 2.0 && c.getAllMarkers().Length == 0));
                // The client's new view size reaches the server, and it is the only client, so it
                // is the minimum.
                Assert.True(waitFor(() => server.minimumClientSize() == new Size(300, 200)));

                // a handout replaces the map without fog, the reset brings the map back with its state
                Bitmap note = new Bitmap(30, 40);
                note.Tag = "note.png";
                server.showImageAtClients(note);
                server.setDecorationAtClients(DecorationLevel.HEAVY);
                // The handout shows without fog, so its far point (25,35) is visible.
                Assert.True(waitFor(() => c.Image.Size == note.Size && c.Decoration == DecorationLevel.HEAVY && c.FogOfWar.isVisible(new Point(25, 35))));
                Bitmap card = new Bitmap(20, 10) { Tag = "card.png" };
                server.showImageAtClients(card);                            // a new handout comes without the frame
                Assert.True(waitFor(() => c.Image.Size == card.Size && c.Decoration == DecorationLevel.NONE));
                // The reset brings back the map with both revealed squares, no decoration, and the
                // hidden area at (5,5).
                server.resetAllClients();
                Assert.True(waitFor(() => c.Image.Size == new Size(80, 60) && c.Decoration == DecorationLevel.NONE
                    && c.FogOfWar.isVisible(new Point(55, 45)) && !c.FogOfWar.isVisible(new Point(5, 5))));
            }
            finally
            {
                alice.Client.Dispose();
                server.stopServer();
                server.Dispose();
            }
        }

        [Fact]
        public void ServerRefusesWrongPasswordAndTakenNameAndKicks()
        {
            ImageViewerControl master;
            int port;
            NetworkingServer server = startServer("geheim", out master, out port);
            List<string> left = new List<string>();
            server.OnClientDisconnected += n => { lock (left) left.Add(n); };
            // A wrong password is refused with a message, while a correct login under the same
            // name succeeds.
            Player wrong = new Player(port, "Alice", "falsch");
            Player alice = new Player(port, "Alice", "geheim");
            Player twin = null;
            try
            {
                Assert.True(waitFor(() => wrong.Disconnection != null && alice.Connected));
                Assert.Equal(message("WrongVersionOrPassword"), wrong.Disconnection);
                Assert.False(wrong.Connected);

                // A second login under a name already in use is refused, and the count stays at
                // one client.
                twin = new Player(port, "Alice", "geheim");
                Assert.True(waitFor(() => twin.Disconnection != null));
                Assert.Equal(message("UsernameAlreadyTaken"), twin.Disconnection);
                Assert.Equal(1, server.getNumClients());

                server.kickClient("Alice");
                Assert.True(waitFor(() => alice.Disconnection != null));
                Assert.Equal("Sie wurden rausgeworfen.", alice.Disconnection);
                Assert.False(alice.Connected);
                Assert.Equal(0, server.getNumClients());

                // a client that goes away on its own is dropped
                Player bob = new Player(port, "Bob", "geheim");
                Assert.True(waitFor(() => bob.Connected && server.getNumClients() == 1));
                bob.Client.disconnect();
                Assert.True(waitFor(() => server.getNumClients() == 0 && left.Contains("Bob")));
                Assert.Null(bob.Disconnection);
            }
            finally
            {
                foreach (Player p in new[] { wrong, alice, twin })
                    if (p != null)
                        p.Client.Dispose();
                server.stopServer();
                server.Dispose();
            }
        }

        [Fact]
        public void BeaconCustomDataAndCharacterReachTheOtherSide()
        {
            ImageViewerControl master;
            int port;
            NetworkingServer server = startServer("", out master, out port);
            Inbox atServer = new Inbox(), atClient = new Inbox();
            server.provideCustomDataHandler(atServer);
            server.provideTransferredActorHandler(atServer);
            // The beacon arrives boxed and stays null until OnNewBeacon fires.
            ValueType beacon = null;
            master.OnNewBeacon += b => beacon = b;
            Player alice = new Player(port, "Alice", "");
            alice.Client.provideCustomDataHandler(atClient);
            try
            {
                Assert.True(waitFor(() => alice.Connected));

                alice.Client.sendBeacon(new ImageViewerControl.BeaconType(new Point(40, 30), "Alice", Color.Lime));
                Assert.True(waitFor(() => beacon != null));
                ImageViewerControl.BeaconType got = (ImageViewerControl.BeaconType)beacon;
                Assert.Equal(new Point(40, 30), got.Coord);
                Assert.Equal("Alice", got.Name);
                Assert.Equal(Color.Lime.ToArgb(), got.Col.ToArgb());

                alice.Client.sendCustomDataToServer("sound_door.wav", new byte[] { 7 });
                Assert.True(waitFor(() => atServer.Name == "sound_door.wav"));
                Assert.Equal(new byte[] { 7 }, atServer.Data);

                // large data goes on its own thread to the asking client
                byte[] sound = new byte[100000];
                // A fixed seed makes the 100000 bytes the same on every run.
                new Random(1).NextBytes(sound);
                // The Sender recorded with Alice's earlier message is the connection that the
                // reply goes back to.
                server.sendCustomDataToClient("sound_door.wav", sound, atServer.Sender);
                Assert.True(waitFor(() => atClient.Name == "sound_door.wav"));
                Assert.Equal(sound, atClient.Data);

                // The XML contains a non-ASCII letter, so the text must survive the transfer
                // unchanged, along with the sender's name.
                alice.Client.sendActorToServer("<Character Name=\"Ärger\"/>");
                Assert.True(waitFor(() => atServer.Xml != null));
                Assert.Equal("<Character Name=\"Ärger\"/>", atServer.Xml);
                Assert.Equal("Alice", atServer.From);
            }
            finally
            {
                alice.Client.Dispose();
                server.stopServer();
                server.Dispose();
            }
        }
    }
}
