/*
 * Runs the accepting and servicing side of the server on a listening thread that repeats every 10
 * ms while holding clientListMutex and then listeningThreadMutex. Each round acceptClients puts
 * new connections into pendingLogins and turns the first complete message of each into a login,
 * after which login answers and sends the whole viewer state. serviceClients then reads complete
 * messages from logged-in clients, hands them to handleClientMessage, pings quiet clients and
 * drops dead ones. Sending builds frames with NetworkFrame and writes them under a lock on the
 * TcpClient. Events go through raiseOnUi, so the listening thread never waits for the UI.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ImageViewer
{
	/// <summary>
	/// The listening half of <see cref="NetworkingServer"/>: accepting and logging in clients, watching them,
	/// the messages that travel to them and the ones they send back.
	/// </summary>
	public partial class NetworkingServer
	{
		#region events
		/// <summary>
		/// These events are raised through raiseOnUi, on the master's UI thread once it has a
		/// window handle.
		/// </summary>
		public event NetworkClientConnected OnClientConnected;
		public event NetworkClientDisconnected OnClientDisconnected;
		public event EventHandler OnClientSizesChanged;
		#endregion

		#region listening state
		/// <summary>
		/// A new connection has 10 seconds to send its login before it is closed.
		/// </summary>
		private static readonly TimeSpan loginTimeout = TimeSpan.FromSeconds (10);
		/// <summary>
		/// A client silent for longer than pingInterval, measured from lastLifeSign, is sent a
		/// PING; a pinged client is dropped once pingTimeout has passed since lastLifeSign.
		/// </summary>
		private static readonly TimeSpan pingInterval = TimeSpan.FromSeconds (10);
		private static readonly TimeSpan pingTimeout = TimeSpan.FromSeconds (60);

		/// <summary>
		/// Volatile because the listening thread checks it without holding the mutexes.
		/// </summary>
		private volatile bool stopRequested;
		private INetworkLogger logger;
		private ITransferredActorHandler transferredActorHandler;
		/// <summary>
		/// Accept time of each connection that has not logged in yet.
		/// </summary>
		private Dictionary<TcpClient, DateTime> pendingLogins = new Dictionary<TcpClient, DateTime> ();
		/// <summary>
		/// Holds only clients that have reported their view size.
		/// </summary>
		private Dictionary<TcpClient, Size> clientSizes = new Dictionary<TcpClient, Size> ();
		/// <summary>
		/// Kept by name so that a later IMAGE_REQUEST for a handout can be answered.
		/// </summary>
		private Dictionary<string, Image> handouts = new Dictionary<string, Image> ();
		/// <summary>
		/// Sent again by sendStateToClient so clients that connect later also show the handout.
		/// </summary>
		private string currentHandout;
		private DecorationLevel currentDecoration = DecorationLevel.NONE;
		#endregion

		public INetworkLogger Logger
		{
			get { return logger; }
			set { logger = value; }
		}

		#region public methods
		public void provideTransferredActorHandler (ITransferredActorHandler Handler)
		{
			transferredActorHandler = Handler;
		}

		/// <summary>
		/// Disconnects all clients and closes the listening socket.
		/// </summary>
		public void stopServer ()
		{
			// Set before waiting so the listening loop leaves at its next check instead of
			// starting another round.
			stopRequested = true;
			// Taken in the same order as the listening thread takes them, so the two cannot
			// deadlock on each other.
			clientListMutex.WaitOne ();
			listeningThreadMutex.WaitOne ();
			try
			{
				foreach (TcpClient cl in pendingLogins.Keys)
					cl.Close ();
				pendingLogins.Clear ();
				clientSizes.Clear ();
				killServer ();
			}
			finally
			{
				listeningThreadMutex.ReleaseMutex ();
				clientListMutex.ReleaseMutex ();
			}
			// A thread cannot join itself, so the bounded one-second wait is skipped when called
			// on the listening thread.
			if (listeningThread != Thread.CurrentThread)
				listeningThread.Join (1000);
		}

		/// <summary>
		/// The smallest view among the connected clients, null if no client told its size yet.
		/// </summary>
		public Size? minimumClientSize ()
		{
			// Width and height are minimised separately: 800x600 and 1024x500 give 800x500.
			Size? min = null;
			clientListMutex.WaitOne ();
			foreach (TcpClient cl in connectedClients.Values)
			{
				Size s;
				if (clientSizes.TryGetValue (cl, out s))
					min = min == null ? s : new Size (Math.Min (min.Value.Width, s.Width), Math.Min (min.Value.Height, s.Height));
			}
			clientListMutex.ReleaseMutex ();
			return min;
		}

		/// <summary>
		/// Shows the given image (a handout) at all clients instead of the floor plan.
		/// </summary>
		public void showImageAtClients (Image image)
		{
			if (image == null)
				return;
			// An image without a tag gets a generated name, which then serves as the key for
			// clients and for handouts.
			if (image.Tag == null)
				image.Tag = String.Format ("tmp_{0:x}_{1:x}_{2:x}.png", image.GetHashCode (), image.Height, image.Width);
			string name = (string)(image.Tag);

			clientListMutex.WaitOne ();
			handouts[name] = image;
			currentHandout = name;
			currentDecoration = DecorationLevel.NONE;
			clientListMutex.ReleaseMutex ();

			sendMessageToAllClients (NetworkIDs.REPAINT, "handout", Encoding.UTF8.GetBytes (name));
		}

		public void setDecorationAtClients (DecorationLevel level)
		{
			// Remembered so that clients logging in later get the same decoration after their
			// handout.
			currentDecoration = level;
			sendMessageToAllClients (NetworkIDs.REPAINT, "decoration", new byte[] { (byte)level });
		}

		/// <summary>
		/// Takes the clients back from a handout to the floor plan and its whole state.
		/// </summary>
		public void resetAllClients ()
		{
			// Each client gets "reset" and then the full state again, which also resends the fog
			// and markers a handout had hidden.
			clientListMutex.WaitOne ();
			currentHandout = null;
			currentDecoration = DecorationLevel.NONE;
			foreach (TcpClient cl in connectedClients.Values)
			{
				sendMessageToClient (cl, NetworkIDs.REPAINT, "reset", new byte[0]);
				sendStateToClient (cl);
			}
			clientListMutex.ReleaseMutex ();
		}
		#endregion

		#region sending
		protected void sendMessageToClient (TcpClient client, NetworkIDs id, string message)
		{
			sendFrame (client, id, NetworkFrame.build (id, message, null), message);
		}

		protected void sendMessageToClient (TcpClient client, NetworkIDs id, byte[] binary)
		{
			sendFrame (client, id, NetworkFrame.build (id, null, binary), binary.Length + " bytes");
		}

		protected void sendMessageToClient (TcpClient client, NetworkIDs id, string message, byte[] binary)
		{
			sendFrame (client, id, NetworkFrame.build (id, message, binary), message + " (" + binary.Length + " bytes)");
		}

		/// <summary>
		/// The lock on the client keeps frames from different threads from interleaving on one
		/// connection; actuallySend receives the identifier by address.
		/// </summary>
		private unsafe void sendFrame (TcpClient client, NetworkIDs id, byte[] buffer, string info)
		{
			try
			{
				lock (client)
				{
					actuallySend (client, &id, buffer);
				}
				if (logger != null)
					logger.logSentPacket (id, info);
			}
			catch (Exception e)
			{
				// a broken connection is noticed and dropped by the listening thread
				if (!(e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException))
					throw;
				if (logger != null)
					logger.logException (e);
			}
		}

		/// <summary>
		/// Sends a client everything it needs to show the master's current state.
		/// </summary>
		protected void sendStateToClient (TcpClient client)
		{
			// The image name goes first, so a client without that image requests it and holds back
			// the messages that follow until it arrives.
			ImageViewerControl master = m_master;
			if (master == null)
				return;

			Image img = master.Image;
			if (img != null)
			{
				if (img.Tag == null)
					img.Tag = String.Format ("tmp_{0:x}_{1:x}_{2:x}.png", img.GetHashCode (), img.Height, img.Width);
				sendMessageToClient (client, NetworkIDs.IMAGE_NAME, (string)(img.Tag));
			}
			// The master's width and height go as a point named "size", which the client uses for
			// getSize.
			sendMessageToClient (client, NetworkIDs.POINT, "size", NetworkFrame.pointToArray (master.Width, master.Height));
			sendMessageToClient (client, NetworkIDs.ZOOM_FACTOR, BitConverter.GetBytes (master.ZoomFactor));
			if (master.Center != null)
			{
				Point center = (Point)master.Center;
				sendMessageToClient (client, NetworkIDs.POINT, "center", NetworkFrame.pointToArray (center.X, center.Y));
			}
			sendMessageToClient (client, NetworkIDs.MOUSE_STATE, new byte[] { (byte)myMouseState });
			if (IsCalibrated)
				sendMessageToClient (client, NetworkIDs.CALIBRATION_DATA, BitConverter.GetBytes (CalibrationData));

			Selection fow = master.FogOfWar;
			if (img != null && fow != null)
			{
				byte[] mask;
				// The fog mask is encoded while holding its lock.
				lock (fow.getMaskLocker ())
				{
					mask = NetworkFrame.imageToArray (fow.MaskMarker);
				}
				sendMessageToClient (client, NetworkIDs.SELECTION, "Mask", mask);
			}

			foreach (Marker m in master.getAllMarkers ())
				sendMessageToClient (client, NetworkIDs.MARKER_FULL, createFullBinFromMarker (m));
			Marker active = master.getActiveMarker ();
			if (active != null)
			{
				byte[] bin = new byte[5];
				BitConverter.GetBytes (active.GetHashCode ()).CopyTo (bin, 0);
				// Operation 2 makes the client select the marker with this id.
				bin[4] = 2;  // select
				sendMessageToClient (client, NetworkIDs.MARKER_UPDATE, bin);
			}

			// The handout is sent last, after the floor plan state, so it ends up the one shown.
			if (currentHandout != null)
			{
				sendMessageToClient (client, NetworkIDs.REPAINT, "handout", Encoding.UTF8.GetBytes (currentHandout));
				sendMessageToClient (client, NetworkIDs.REPAINT, "decoration", new byte[] { (byte)currentDecoration });
			}
		}

		/// <summary>
		/// Encodes a marker completely: [int id][byte style][int argb][int size][int x][int y]
		/// [int ax][int ay][int bx][int by] (line markers)[int picture length][png][name].
		/// </summary>
		protected byte[] createFullBinFromMarker (Marker m)
		{
			// Image markers send their texture and PixelSize in place of Pic and Size.
			ImageMarker im = m as ImageMarker;
			LineMarker lm = m as LineMarker;
			Image pic = im != null ? im.Texture : m.Pic;
			byte[] picBytes = NetworkFrame.imageToArray (pic);

			MemoryStream ms = new MemoryStream ();
			BinaryWriter writer = new BinaryWriter (ms);
			writer.Write (m.GetHashCode ());
			writer.Write ((byte)m.MarkerStyle);
			writer.Write (m.Col.ToArgb ());
			writer.Write (im != null ? im.PixelSize : m.Size);
			writer.Write (m.Coord.X);
			writer.Write (m.Coord.Y);
			// Markers that are not line markers write zeros for both endpoints, keeping the record
			// layout fixed.
			Point a = lm != null ? lm.A : Point.Empty;
			Point b = lm != null ? lm.B : Point.Empty;
			writer.Write (a.X);
			writer.Write (a.Y);
			writer.Write (b.X);
			writer.Write (b.Y);
			writer.Write (picBytes.Length);
			writer.Write (picBytes);
			// The name is written last without a length; the reader takes everything that remains.
			writer.Write (Encoding.UTF8.GetBytes (m.Name ?? ""));
			writer.Flush ();
			return ms.ToArray ();
		}

		protected static byte[] rectToArray (ValueType rect)
		{
			return NetworkBase.rectToArray ((Rectangle)rect);
		}
		#endregion

		#region master events
		protected void markerStartChanged (ValueType pt)
		{
			sendRulerPoint ("markerStart", pt);
		}

		protected void markerEndChanged (ValueType pt)
		{
			sendRulerPoint ("markerEnd", pt);
		}

		private void sendRulerPoint (string name, ValueType pt)
		{
			// A null ruler point is sent as nullValue in both coordinates.
			Point p = pt == null ? new Point (NetworkBase.nullValue, NetworkBase.nullValue) : (Point)pt;
			sendMessageToAllClients (NetworkIDs.POINT, name, NetworkFrame.pointToArray (p.X, p.Y));
		}

		protected void positionMarkerMoved (Marker m)
		{
			if (m != null)
			{
				// 13 bytes: 4 for the marker id, 1 for the operation and 8 for the new point.
				byte[] bin = new byte[13];
				BitConverter.GetBytes (m.GetHashCode ()).CopyTo (bin, 0);
				bin[4] = 0;  // move
				NetworkFrame.pointToArray (m.Coord.X, m.Coord.Y).CopyTo (bin, 5);
				this.sendMessageToAllClients (NetworkIDs.MARKER_UPDATE, bin);
			}
		}

		protected void gotNewBeacon (ValueType beacon)
		{
			if (beacon != null)
			{
				BeaconType b = (BeaconType)beacon;
				sendMessageToAllClients (NetworkIDs.POINT, NetworkFrame.beaconToString (b.Col, b.Name), NetworkFrame.pointToArray (b.Coord.X, b.Coord.Y));
			}
		}
		#endregion

		#region thread funcs
		/// <summary>
		/// Raises an event on the master's thread (the listening thread must not wait for the UI).
		/// </summary>
		private void raiseOnUi (Action action)
		{
			// BeginInvoke returns without waiting; without a usable master the action runs at once
			// on the calling thread.
			ImageViewerControl ui = m_master;
			if (ui != null && ui.IsHandleCreated && !ui.IsDisposed)
				ui.BeginInvoke (action);
			else
				action ();
		}

		/// <summary>
		/// Waits at most 200 × 10 ms = 2 seconds for an OnNetworkError subscriber, less if
		/// stopServer is called.
		/// </summary>
		private void reportError (Exception e)
		{
			if (logger != null)
				logger.logException (e);
			// the server is started in the constructor; give the owner the time to subscribe
			for (int i = 0; i < 200 && OnNetworkError == null && !stopRequested; i++)
				Thread.Sleep (10);
			raiseOnUi (() => { if (OnNetworkError != null) OnNetworkError (e); });
		}

		private void listeningThreadFunc ()
		{
			try
			{
				// IPAddress.Any listens on all local interfaces.
				server = new TcpListener (IPAddress.Any, port);
				server.Start ();
				if (logger != null)
					logger.logMessage ("Server listening on port " + port);
			}
			catch (Exception e)
			{
				server = null;
				reportError (e);
				return;
			}

			while (!stopRequested)
			{
				clientListMutex.WaitOne ();
				listeningThreadMutex.WaitOne ();
				try
				{
					// Checked again after taking the mutexes, since stopServer may have run while
					// this thread waited for them.
					if (stopRequested || server == null)
						break;
					acceptClients ();
					serviceClients ();
				}
				catch (ThreadAbortException)
				{
					// A thread abort is let through instead of being logged like other errors.
					throw;
				}
				catch (Exception e)
				{
					if (logger != null)
						logger.logException (e);
				}
				finally
				{
					listeningThreadMutex.ReleaseMutex ();
					clientListMutex.ReleaseMutex ();
				}
				// The sleep comes after releasing the mutexes, so other threads can take them
				// between rounds.
				Thread.Sleep (10);
			}
		}

		private void acceptClients ()
		{
			while (server.Pending ())
			{
				TcpClient cl = server.AcceptTcpClient ();
				cl.ReceiveBufferSize = 1 << 22;  // a message is read once it is complete in the buffer
				cl.NoDelay = true;
				pendingLogins[cl] = DateTime.Now;
				// Zero means no length header has been read yet for this connection.
				expectedBytes[cl] = 0;
			}

			// Iterates over a copy because entries are removed inside the loop.
			foreach (TcpClient cl in new List<TcpClient> (pendingLogins.Keys))
			{
				NetworkIDs id;
				string message;
				byte[] binary;
				try
				{
					// The first complete message from a new connection is taken as its login line,
					// whatever its identifier.
					if (tryReceive (cl, out id, out message, out binary))
					{
						pendingLogins.Remove (cl);
						login (cl, message);
					}
					else if (DateTime.Now - pendingLogins[cl] > loginTimeout || isClosed (cl))
					{
						pendingLogins.Remove (cl);
						forget (cl);
					}
				}
				catch (Exception e)
				{
					if (!(e is IOException || e is SocketException || e is ObjectDisposedException))
						throw;
					pendingLogins.Remove (cl);
					forget (cl);
				}
			}
		}

		/// <summary>
		/// Refuses a line that does not match regExLogin, a version outside MIN_VERSION to
		/// PROTOCOL_VERSION, a wrong password hash or a user name already connected; a refused
		/// client gets DISCONNECT with the reason and is closed.
		/// </summary>
		private void login (TcpClient cl, string line)
		{
			Match match = regExLogin.Match (line);
			string refusal = null;
			if (!match.Success)
				refusal = Messages.WrongVersionOrPassword;
			else
			{
				uint version;
				uint.TryParse (match.Groups["VER"].Value, out version);
				if (version < NetworkBase.MIN_VERSION || version > NetworkBase.PROTOCOL_VERSION
					|| match.Groups["PASS_HASH"].Value != NetworkBase.hashPassword (password))
					refusal = Messages.WrongVersionOrPassword;
				else if (connectedClients.ContainsKey (match.Groups["USER"].Value))
					refusal = Messages.UsernameAlreadyTaken;
			}

			if (refusal != null)
			{
				if (logger != null)
					logger.logMessage ("Login refused: " + (match.Success ? match.Groups["USER"].Value : line));
				sendMessageToClient (cl, NetworkIDs.DISCONNECT, refusal);
				forget (cl);
				return;
			}

			string name = match.Groups["USER"].Value;
			connectedClients[name] = cl;
			lastLifeSign[cl] = DateTime.Now;
			// The index is the client count after adding, minus one.
			int index = connectedClients.Count - 1;

			// The reply comes before the state because the client sets loggedIn and sends its size
			// on POSITIVE_REPLY.
			sendMessageToClient (cl, NetworkIDs.POSITIVE_REPLY, welcomeMessage ?? "");
			sendStateToClient (cl);

			raiseOnUi (() =>
			{
				if (OnClientConnected != null)
					OnClientConnected (index, name);
				if (OnInformationalFeedback != null)
					OnInformationalFeedback (String.Format (Messages._0_HasConnected, name));
			});
		}

		private void serviceClients ()
		{
			DateTime now = DateTime.Now;
			// Iterates over a copy because handling a message or a timeout can remove entries.
			foreach (KeyValuePair<string, TcpClient> entry in new List<KeyValuePair<string, TcpClient>> (connectedClients))
			{
				string name = entry.Key;
				TcpClient cl = entry.Value;
				try
				{
					NetworkIDs id;
					string message;
					byte[] binary;
					// The ContainsKey check stops reading as soon as a handled message, such as
					// DISCONNECT, has dropped the client.
					while (connectedClients.ContainsKey (name) && tryReceive (cl, out id, out message, out binary))
					{
						// Any received message counts as the answer to an outstanding ping.
						pingedClients.Remove (cl);
						handleClientMessage (name, cl, id, message, binary);
					}
					if (!connectedClients.ContainsKey (name))
						continue;

					if (isClosed (cl))
						dropClient (name);
					else if (pingedClients.Contains (cl))
					{
						if (now - lastLifeSign[cl] > pingTimeout)
							dropClient (name);
					}
					else if (now - lastLifeSign[cl] > pingInterval)
					{
						pingedClients.Add (cl);
						sendMessageToClient (cl, NetworkIDs.PING, "");
					}
				}
				catch (Exception e)
				{
					if (!(e is IOException || e is SocketException || e is ObjectDisposedException))
						throw;
					if (logger != null)
						logger.logException (e);
					if (connectedClients.ContainsKey (name))
						dropClient (name);
				}
			}
		}

		/// <summary>
		/// Reads the length header once with extractExpectedBytes and caches it in expectedBytes;
		/// while fewer bytes than that are available it returns false and the next round tries
		/// again.
		/// </summary>
		private unsafe bool tryReceive (TcpClient cl, out NetworkIDs id, out string message, out byte[] binary)
		{
			id = NetworkIDs.DISCONNECT;
			message = null;
			binary = null;

			int expected;
			expectedBytes.TryGetValue (cl, out expected);
			if (expected == 0)
			{
				expected = NetworkBase.extractExpectedBytes (cl.GetStream (), cl.Available);
				expectedBytes[cl] = expected;
			}
			if (expected <= 0 || cl.Available < expected)
				return false;

			NetworkIDs received;
			receiveMessageFromClient (cl, &received, ref message, ref binary, expected);
			id = received;
			if (logger != null)
				logger.logRcvdPacket (id, binary == null ? message : message + " (" + binary.Length + " bytes)");
			return true;
		}

		/// <summary>
		/// Runs on the listening thread with the mutexes held; UI-facing work goes through
		/// raiseOnUi, but the custom data handler is called directly here.
		/// </summary>
		private void handleClientMessage (string name, TcpClient cl, NetworkIDs id, string message, byte[] binary)
		{
			switch (id)
			{
				case NetworkIDs.DISCONNECT:
					dropClient (name);
					break;

				case NetworkIDs.PING:
				case NetworkIDs.POSITIVE_REPLY:
					break;

				case NetworkIDs.IMAGE_REQUEST:
					sendImageToClient (cl, message);
					break;

				case NetworkIDs.POINT:
					{
						Point pt = NetworkFrame.arrayToPoint (binary, 0);
						Color col;
						string beaconName;
						// A reported size is stored and announced through OnClientSizesChanged.
						if (message == "size")
						{
							clientSizes[cl] = new Size (pt);
							raiseOnUi (() => { if (OnClientSizesChanged != null) OnClientSizesChanged (this, EventArgs.Empty); });
						}
						else if (NetworkFrame.stringToBeacon (message, out col, out beaconName))
						{
							ImageViewerControl master = m_master;
							BeaconType beacon = new BeaconType (pt, beaconName, col);
							if (master != null)
								raiseOnUi (() => master.Beacon = beacon);
						}
					}
					break;

				case NetworkIDs.CHARACTER:
					{
						ITransferredActorHandler handler = transferredActorHandler;
						if (handler != null)
							raiseOnUi (() => handler.handleActor (message, name));
					}
					break;

				case NetworkIDs.GENERIC_BINARY:
					if (customDataHandler != null)
						customDataHandler.handleServerData (message, binary, cl);
					break;

				// An unknown identifier gets the client a DISCONNECT with the reason and drops it.
				default:
					sendMessageToClient (cl, NetworkIDs.DISCONNECT, String.Format (Messages.UnknownMessageFrom_0_1_2_, name, id, (int)id));
					dropClient (name);
					break;
			}
		}

		/// <summary>
		/// The master's current image is encoded under lockImage; otherwise a stored handout with
		/// that name is used. An unknown name gets an empty IMAGE reply so the client stops waiting
		/// for it.
		/// </summary>
		private void sendImageToClient (TcpClient cl, string name)
		{
			ImageViewerControl master = m_master;
			Image img = null;
			byte[] data = null;

			if (master != null && master.Image != null && name == master.Image.Tag as string)
			{
				master.lockImage ();
				try
				{
					data = NetworkFrame.imageToArray (master.Image);
				}
				finally
				{
					master.releaseImage ();
				}
			}
			else if (handouts.TryGetValue (name, out img))
				data = NetworkFrame.imageToArray (img);

			if (data == null)
			{
				sendMessageToClient (cl, NetworkIDs.IMAGE, name, new byte[0]);
				return;
			}

			// The image data goes out on its own thread so the listening loop, which holds the
			// mutexes, is not held up by a large transfer.
			Thread largeDataThread = new Thread (this.largeDataThreadFunc);
			largeDataThread.Name = "ImageViewer::NetworkingServer largeDataThread";
			largeDataThread.IsBackground = true;
			object[] parameters = { cl, name, data };
			largeDataThread.Start (parameters);
		}

		private static bool isClosed (TcpClient cl)
		{
			// A socket that polls readable with no data available means the other side has closed
			// the connection.
			return !cl.Connected || (cl.Client.Poll (0, SelectMode.SelectRead) && cl.Available == 0);
		}

		private void forget (TcpClient cl)
		{
			expectedBytes.Remove (cl);
			lastLifeSign.Remove (cl);
			cl.Close ();
		}

		/// <summary>
		/// Removes a client whose connection ended (on the listening thread, which holds the client list).
		/// </summary>
		private void dropClient (string name)
		{
			// hadSize is read before the entry is removed, so the UI callback knows whether the
			// minimum client size may have changed.
			TcpClient cl = connectedClients[name];
			pingedClients.Remove (cl);
			bool hadSize = clientSizes.Remove (cl);
			forget (cl);
			connectedClients.Remove (name);

			raiseOnUi (() =>
			{
				if (OnInformationalFeedback != null)
					OnInformationalFeedback (String.Format (Messages._0_HasClosedTheConnection, name));
				if (OnClientDisconnected != null)
					OnClientDisconnected (name);
				if (hadSize && OnClientSizesChanged != null)
					OnClientSizesChanged (this, EventArgs.Empty);
			});
		}
		#endregion
	}
}
