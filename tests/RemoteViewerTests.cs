/*
 * Tests the RemoteViewer side: the image cache's round trip through a folder, CustomDataHandler's
 * sound requests and errors, ClientLogger's output, and a real login of RemoteViewerMain to a
 * NetworkingServer on 127.0.0.1. The login test hosts the master ImageViewerControl in its own
 * form, points XDG_CONFIG_HOME at a temporary folder, and pumps the message loop while it polls
 * the viewer's log for a received image. Tests that create folders or change the environment undo
 * this in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using ImageViewer;
using SquadManagerRemoteViewer;
using Xunit;

namespace Tests
{
    public class RemoteViewerTests
    {
        /// <summary>
        /// Builds an in-memory WAVE file with an 80-byte data chunk that the handler accepts
        /// without reporting an error.
        /// </summary>
        static byte[] wav()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + 80); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(80); w.Write(new byte[80]);
            return ms.ToArray();
        }

        [Fact]
        public void ImageCacheStoresImagesInAFolderAndLoadsThemBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rv_cache_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                ImageCache cache = new ImageCache();
                Bitmap plan = new Bitmap(4, 3);
                plan.SetPixel(1, 2, Color.Red);
                cache.addImage("tmp_1a_3_4.png", plan);
                // An id without an extension; after loading, it is found both as portrait.png and
                // as portrait.
                cache.addImage("portrait", new Bitmap(2, 2));
                // storeAllImages takes the folder with a trailing separator and returns how many
                // images it wrote.
                Assert.Equal(2, cache.storeAllImages(dir + Path.DirectorySeparatorChar));
                // A file that isn't an image must be skipped by loadAllImages, which still counts
                // 2.
                File.WriteAllText(Path.Combine(dir, "notes.txt"), "no image");

                ImageCache loaded = new ImageCache();
                Assert.Equal(2, loaded.loadAllImages(dir + Path.DirectorySeparatorChar));
                Assert.True(loaded.hasImage("tmp_1a_3_4.png"));
                Assert.True(loaded.hasImage("portrait.png") && loaded.hasImage("portrait"));   // found again by its object id
                Assert.Null(loaded.getImage("notes.txt"));
                Bitmap back = (Bitmap)loaded.getImage("tmp_1a_3_4.png");
                Assert.Equal(new Size(4, 3), back.Size);
                // The red pixel at (1,2) shows that the content, not just the size, survived
                // storage.
                Assert.Equal(Color.Red.ToArgb(), back.GetPixel(1, 2).ToArgb());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CustomDataHandlerAsksForAMissingSoundOnceKeepsItAndReportsUnplayableOnes()
        {
            CustomDataHandler handler = new CustomDataHandler();
            List<string> requests = new List<string>(), errors = new List<string>();
            handler.RequestForward += requests.Add;
            handler.SoundError += errors.Add;

            // A sound the handler doesn't hold is forwarded once as a request with the same key.
            handler.handleData("sound_door.wav_loop", new byte[1]);
            Assert.Equal(new[] { "sound_door.wav_loop" }, requests);

            handler.handleData("sound_door.wav_loop", wav());   // the server's answer carries the file
            handler.handleData("sound_door.wav", new byte[1]);  // known now: played, not asked for again
            // sound_stop is handled without a request.
            handler.handleData("sound_stop", new byte[1]);
            Assert.Single(requests);
            Assert.Empty(errors);

            // A payload the handler can't play raises SoundError once instead of a request.
            handler.handleData("sound_music.mp3", new byte[] { 0x49, 0x44, 0x33, 4, 0 });
            Assert.Single(errors);
            // Keys without the sound_ prefix are ignored and add no request.
            handler.handleData("other_message", new byte[1]);
            Assert.Single(requests);
        }

        [Fact]
        public void ClientLoggerWritesTheLoggedTrafficAndLeavesTheStreamOpen()
        {
            ClientLogger logger = new ClientLogger();
            logger.logSentPacket(ImageViewer.NetworkIDs.CHARACTER, "player1");
            logger.logRcvdPacket(ImageViewer.NetworkIDs.IMAGE_NAME, "tmp_1_2_3.png");
            logger.logException(new IOException("gone"));

            MemoryStream output = new MemoryStream();
            logger.writeToStream(output);
            output.WriteByte((byte)'#');  // still open for the caller

            // The marker byte and trailing newline are trimmed before splitting, so three lines
            // remain, one per logged entry in call order.
            string[] lines = Encoding.UTF8.GetString(output.ToArray()).TrimEnd('#').TrimEnd().Split('\n');
            Assert.Equal(3, lines.Length);
            Assert.Contains("SENT", lines[0]);
            Assert.Contains("CHARACTER player1", lines[0]);
            Assert.Contains("IMAGE_NAME tmp_1_2_3.png", lines[1]);
            Assert.Contains("System.IO.IOException: gone", lines[2]);
        }

        static string viewerLog()
        {
            MemoryStream log = new MemoryStream();
            // dumpLogToStream is static, so the log read here is the viewer class's, not one
            // instance's.
            RemoteViewerMain.dumpLogToStream(log);
            return Encoding.UTF8.GetString(log.ToArray());
        }

        [Fact]
        public void ConnectingToAServerOnLocalhostLogsInAndReceivesTheFloorplan()
        {
            string config = Path.Combine(Path.GetTempPath(), "rv_config_" + Guid.NewGuid().ToString("N"));
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);  // keep the user's options file out of it
            // Port 0 asks the OS for a free loopback port, which is released again before the
            // server binds it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Form host = new Form();
            ImageViewerControl master = new ImageViewerControl();
            host.Controls.Add(master);
            master.Image = new Bitmap(200, 100);
            host.Show();
            NetworkingServer server = new NetworkingServer("pw", port);
            // Clients of this server receive the master control's 200x100 image.
            server.setMaster(master);
            RemoteViewerMain viewer = new RemoteViewerMain();
            viewer.Show();
            try
            {
                // the viewer's Server is the one linked from Squad Manager (MeshComm.cs)
                Type serverType = typeof(RemoteViewerMain).Assembly.GetType("Squad_Manager.General.Server");
                object s = Activator.CreateInstance(serverType, "anna@127.0.0.1", "127.0.0.1", "anna");
                serverType.GetField("Password").SetValue(s, "pw");
                serverType.GetProperty("Port").SetValue(s, (uint)port);
                typeof(RemoteViewerMain).GetMethod("connectToServer").Invoke(viewer, new[] { s });

                DateTime end = DateTime.Now.AddSeconds(15);
                // Polls the viewer's log for up to 15 s, pumping messages, until a received IMAGE
                // entry appears.
                while (!viewerLog().Contains("RECEIVED  IMAGE ") && DateTime.Now < end)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.Contains("RECEIVED  IMAGE tmp_", viewerLog());
                // The server lists the user name passed as the third Server argument.
                Assert.Equal(new[] { "anna" }, server.getConnectedClients());
            }
            finally
            {
                viewer.Close();
                server.stopServer();
                server.Dispose();
                host.Dispose();
                // Restores the previous value, which may be null, so later tests see the original
                // environment.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                if (Directory.Exists(config))
                {
                    Directory.Delete(config, true);
                }
            }
        }
    }
}
