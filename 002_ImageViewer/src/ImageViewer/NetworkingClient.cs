/*
 * Connects to a NetworkingServer on a background thread, sends a login line and mirrors the
 * server's viewer state into this control. The network thread loops over readMessage and
 * handleMessage; each message is split by NetworkFrame.parse and applied through applyState to the
 * inherited viewer properties, markers and fog of war. When an image must first be fetched,
 * pendingImageName is set and later state messages wait in deferred until receivedImage replays
 * them in order. send may be called from the UI and the network thread; sendLock keeps frames from
 * interleaving. The volatile closing and loggedIn flags are shared between those threads and end
 * the receive loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ImageViewer
{
	/// <summary>
	/// The counterpart of <see cref="NetworkingServer"/>: connects to a server, logs in and mirrors the state of the
	/// server's <see cref="ImageViewerControl"/>. Use it as the master of a visible <see cref="ImageViewerControl"/>.
	/// </summary>
	public class NetworkingClient : ImageViewerControl
	{
		#region events
		/// <summary>
		/// These events are raised on the network thread (from networkThreadFunc and what it
		/// calls), so handlers that touch controls have to marshal to the UI thread themselves.
		/// </summary>
		public event NetworkConnectionChanged OnConnectionChange;
		public event NetworkInformationalFeedback OnInformationalFeedback;
		public event NetworkInformationalFeedback OnDisconnection;
		public event NetworkErrorHandler OnNetworkError;
		/// <summary>
		/// Reports percent values from 0 to 100, and only while the body of a message of at least
		/// largeMessage bytes is being read.
		/// </summary>
		public event NetworkTransferProgress OnLargeDataTransfer;
		#endregion

		#region connection
		/// <summary>
		/// 64 KiB, i.e. 65536 bytes; smaller messages are read without progress events.
		/// </summary>
		private const int largeMessage = 64 * 1024;

		private readonly string host;
		private readonly string username;
		private readonly string password;
		private readonly int port;

		/// <summary>
		/// Created in the constructor and closed by disconnect, lostConnection or the error path;
		/// closing it makes a blocked Read on the network thread fail, which the outer catch then
		/// ignores because closing is already set.
		/// </summary>
		private readonly TcpClient connection;
		/// <summary>
		/// Stays null until the connection is made, so send silently drops anything sent earlier.
		/// </summary>
		private NetworkStream stream;
		private readonly Thread networkThread;
		private readonly object sendLock = new object ();
		/// <summary>
		/// Set once and never cleared: after that, send only lets DISCONNECT through and the
		/// receive loop stops. loggedIn becomes true only when the server's POSITIVE_REPLY arrives.
		/// </summary>
		private volatile bool closing;
		private volatile bool loggedIn;

		private IImageCache imageCache;
		private ICustomDataHandler customDataHandler;
		private INetworkLogger logger;
		#endregion

		#region mirrored state
		/// <summary>
		/// Empty until the server sends its "size" point; until then getSize falls back to the base
		/// size.
		/// </summary>
		private Size serverSize = Size.Empty;
		/// <summary>
		/// Kept so that a size given before login can still be sent once POSITIVE_REPLY arrives.
		/// </summary>
		private Size? slaveSize;
		private MouseState serverMouseState = MouseState.NOTHING;
		/// <summary>
		/// A boxed Point, or null when the server cleared that ruler end; insertMarker restores
		/// both values after adding a marker.
		/// </summary>
		private ValueType rulerStart;
		private ValueType rulerEnd;
		/// <summary>
		/// Keyed by the id the server writes first in each marker record, so MARKER_UPDATE messages
		/// can find the same marker again.
		/// </summary>
		private readonly Dictionary<int, Marker> markers = new Dictionary<int, Marker> ();
		private string handoutName;
		private string pendingImageName;  // requested from the server, later messages wait for it
		/// <summary>
		/// Whole raw messages, with the identifier at index 0, kept in arrival order.
		/// </summary>
		private readonly List<byte[]> deferred = new List<byte[]> ();
		#endregion

		/// <summary>
		/// Creates the client and connects and logs in in the background.
		/// </summary>
		public NetworkingClient (string Host, string Username, string Password, int Port)
		{
			host = Host;
			username = Username;
			password = Password;
			port = Port;

			connection = new TcpClient ();
			// A background thread, so it does not keep the process alive when the application
			// exits.
			networkThread = new Thread (this.networkThreadFunc);
			networkThread.Name = "ImageViewer::NetworkingClient Thread";
			networkThread.IsBackground = true;
			networkThread.Start ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				disconnect ();
			base.Dispose (disposing);
		}

		#region public methods
		public INetworkLogger Logger
		{
			get { return logger; }
			set { logger = value; }
		}

		public void provideImageCache (IImageCache cache)
		{
			imageCache = cache;
		}

		public void provideCustomDataHandler (ICustomDataHandler handler)
		{
			customDataHandler = handler;
		}

		/// <summary>
		/// Closes the connection to the server.
		/// </summary>
		public void disconnect ()
		{
			// Makes repeated calls, including the one from Dispose, do nothing.
			if (closing)
				return;
			closing = true;
			// DISCONNECT is let through by send even while closing, which is why it is sent after
			// the flag is set and before the socket is closed.
			if (loggedIn)
				send (NetworkIDs.DISCONNECT, "", null);
			loggedIn = false;
			connection.Close ();
		}

		public void sendBeacon (BeaconType beacon)
		{
			// The point goes as the 8-byte binary part and the colour and name as the
			// "beacon:AARRGGBB:name" string.
			send (NetworkIDs.POINT, NetworkFrame.beaconToString (beacon.Col, beacon.Name), NetworkFrame.pointToArray (beacon.Coord.X, beacon.Coord.Y));
		}

		public void sendCustomDataToServer (string messageName, byte[] messageData)
		{
			send (NetworkIDs.GENERIC_BINARY, messageName, messageData);
		}

		public void sendActorToServer (string xmlTree)
		{
			send (NetworkIDs.CHARACTER, xmlTree, null);
		}

		/// <summary>
		/// Tells the server the size of the view that shows this client.
		/// </summary>
		public void slaveSizeUpdated (Size size)
		{
			slaveSize = size;
			// Before login the size is only stored; the POSITIVE_REPLY handler sends it then.
			if (loggedIn)
				send (NetworkIDs.POINT, "size", NetworkFrame.pointToArray (size.Width, size.Height));
		}
		#endregion

		#region overrides
		protected override Size getSize ()
		{
			return serverSize.IsEmpty ? base.getSize () : serverSize;
		}

		protected override MouseState masterMouseState
		{
			get { return serverMouseState; }
		}
		#endregion

		#region sending
		private void send (NetworkIDs id, string message, byte[] binary)
		{
			NetworkStream s = stream;
			// Because && binds tighter than ||, this returns when there is no stream yet, or when
			// closing and the message is anything but DISCONNECT.
			if (s == null || closing && id != NetworkIDs.DISCONNECT)
				return;

			byte[] buffer = NetworkFrame.build (id, message, binary);
			// The length counts everything after the 4-byte length field. For example POINT "size"
			// has 8 binary bytes and 4 string bytes: build returns 5 + 8 + 4 = 17 bytes, so 13 is
			// written here and the id goes into byte 4.
			BitConverter.GetBytes ((uint)(buffer.Length - 4)).CopyTo (buffer, 0);
			buffer[4] = (byte)id;
			try
			{
				lock (sendLock)
				{
					s.Write (buffer, 0, buffer.Length);
				}
				if (logger != null)
					logger.logSentPacket (id, binary == null ? message : message + " (" + binary.Length + " bytes)");
			}
			catch (Exception e)
			{
				// the receiving thread reports the lost connection
				if (!(e is IOException || e is ObjectDisposedException || e is SocketException))
					throw;
				// Only connection failures reach this point; any other exception was rethrown
				// above.
				if (logger != null)
					logger.logException (e);
			}
		}
		#endregion

		#region receiving
		/// <summary>
		/// Connects, sends the login, then reads and handles messages until closing is set, the
		/// server closes the connection or handleMessage returns false. Known connection errors end
		/// quietly through lostConnection; any other exception closes the connection and raises
		/// OnConnectionChange and OnNetworkError.
		/// </summary>
		private void networkThreadFunc ()
		{
			try
			{
				try
				{
					connection.Connect (host, port);
				}
				catch (SocketException e)
				{
					// A null text means the socket error is not one of the expected ones, so it is
					// rethrown to the outer catch and reported as a network error.
					string reason = connectionErrorText (e.SocketErrorCode);
					if (reason == null)
						throw;
					if (!closing)
						lostConnection (reason);
					return;
				}
				// Turns off Nagle's algorithm so small state messages go out at once instead of
				// being held back.
				connection.NoDelay = true;
				stream = connection.GetStream ();
				// The login travels as a POSITIVE_REPLY string; the password only leaves in the
				// form NetworkBase.hashPassword gives it.
				send (NetworkIDs.POSITIVE_REPLY, String.Format ("SquadManagerImageViewer v{0} User={1} Pass={2}",
					NetworkBase.PROTOCOL_VERSION, username, NetworkBase.hashPassword (password)), null);

				while (!closing)
				{
					byte[] msg = readMessage ();
					if (msg == null)
					{
						if (!closing)
							lostConnection (Messages.TheHostHasClosedTheConnection);
						return;
					}
					if (!handleMessage (msg))
						return;
				}
			}
			catch (Exception e)
			{
				// When closing is already set, the exception comes from the socket being closed on
				// purpose and is not reported.
				if (closing || e is ThreadAbortException)
					return;
				if (logger != null)
					logger.logException (e);
				closing = true;
				loggedIn = false;
				connection.Close ();
				if (OnConnectionChange != null)
					OnConnectionChange (ConnectionState.NOT_CONNECTED);
				if (OnNetworkError != null)
					OnNetworkError (e);
			}
		}

		/// <summary>
		/// Maps socket errors to user messages; any other error gives null.
		/// </summary>
		private string connectionErrorText (SocketError error)
		{
			switch (error)
			{
				case SocketError.ConnectionRefused:
					return String.Format (Messages.NetworkError_ConnectionRefused_Port_0_, port);
				case SocketError.HostNotFound:
				case SocketError.NoData:
				case SocketError.TryAgain:
					return Messages.NetworkError_HostNotFound;
				case SocketError.HostUnreachable:
				case SocketError.NetworkUnreachable:
				case SocketError.HostDown:
					return Messages.NetworkError_HostUnreachable;
				case SocketError.TimedOut:
					return String.Format (Messages.NetworkError_TimedOut_Port_0_, port);
			}
			return null;
		}

		private void lostConnection (string reason)
		{
			if (logger != null)
				logger.logMessage (reason);
			closing = true;
			loggedIn = false;
			connection.Close ();
			if (OnConnectionChange != null)
				OnConnectionChange (ConnectionState.NOT_CONNECTED);
			if (OnDisconnection != null)
				OnDisconnection (reason);
		}

		/// <summary>
		/// Reads one whole message (identifier at index 0), null when the server closed the connection.
		/// </summary>
		private byte[] readMessage ()
		{
			// The length prefix counts the identifier byte plus the payload, so the returned array
			// starts with the identifier.
			byte[] lengthBytes = new byte[4];
			if (!readFully (lengthBytes, false))
				return null;
			byte[] msg = new byte[BitConverter.ToUInt32 (lengthBytes, 0)];
			if (!readFully (msg, msg.Length >= largeMessage))
				return null;
			return msg;
		}

		private bool readFully (byte[] buffer, bool reportProgress)
		{
			int done = 0, lastPercent = -1;
			while (done < buffer.Length)
			{
				// Reads at most 32 KiB at a time, so progress can be reported between chunks.
				int read = stream.Read (buffer, done, Math.Min (buffer.Length - done, 32 * 1024));
				if (read <= 0)
					return false;
				done += read;
				// Computed in long so that 100 * done cannot overflow for large messages. Example:
				// 100000 bytes with 32768 read gives 32.
				int percent = (int)(100L * done / buffer.Length);
				if (reportProgress && percent != lastPercent && OnLargeDataTransfer != null)
					OnLargeDataTransfer (percent);
				lastPercent = percent;
			}
			return true;
		}

		/// <summary>
		/// Handles a message; false when the connection ends with it.
		/// </summary>
		private bool handleMessage (byte[] msg)
		{
			NetworkIDs id = (NetworkIDs)msg[0];
			string message;
			byte[] binary;
			NetworkFrame.parse (msg, out message, out binary);
			if (logger != null)
				logger.logRcvdPacket (id, binary.Length == 0 ? message : message + " (" + binary.Length + " bytes)");

			switch (id)
			{
				case NetworkIDs.DISCONNECT:
					lostConnection (message);
					return false;

				case NetworkIDs.PING:
					send (NetworkIDs.PING, "", null);
					return true;

				case NetworkIDs.POSITIVE_REPLY:
					loggedIn = true;
					if (OnConnectionChange != null)
						OnConnectionChange (ConnectionState.CONNECTED);
					if (message.Length > 0 && OnInformationalFeedback != null)
						OnInformationalFeedback (message);
					// If no size was ever given, the size of the first entry in m_slaves is used
					// instead.
					if (slaveSize == null && m_slaves.Count > 0)
						slaveSize = m_slaves.First.Value.Size;
					if (slaveSize != null)
						slaveSizeUpdated (slaveSize.Value);
					return true;

				case NetworkIDs.GENERIC_BINARY:
					if (customDataHandler != null)
						customDataHandler.handleData (message, binary);
					return true;

				// IMAGE is handled at once, never deferred, because it is the message that ends
				// the wait for a pending image.
				case NetworkIDs.IMAGE:
					receivedImage (message, binary);
					return true;

				case NetworkIDs.ZOOM_FACTOR:
				case NetworkIDs.POINT:
				case NetworkIDs.MOUSE_STATE:
				case NetworkIDs.SELECTION:
				case NetworkIDs.SELECTION_POLY:
				case NetworkIDs.MARKER_FULL:
				case NetworkIDs.MARKER_UPDATE:
				case NetworkIDs.CALIBRATION_DATA:
				case NetworkIDs.IMAGE_NAME:
				case NetworkIDs.REPAINT:
					// the state that follows an image applies to it only once it is here
					if (pendingImageName != null)
						deferred.Add (msg);
					else
						applyState (id, message, binary);
					return true;

				// Any identifier not listed here ends the connection.
				default:
					lostConnection (String.Format (Messages.ReceivedUnknownMessage_0_1_, id, (int)id));
					return false;
			}
		}

		/// <summary>
		/// Applies one state message to the viewer; called both for live messages and when deferred
		/// ones are replayed.
		/// </summary>
		private void applyState (NetworkIDs id, string message, byte[] binary)
		{
			// a handout shows neither fog nor markers; the server sends them all again on reset
			if (handoutName != null && (id == NetworkIDs.SELECTION || id == NetworkIDs.SELECTION_POLY
				|| id == NetworkIDs.MARKER_FULL || id == NetworkIDs.MARKER_UPDATE))
				return;

			switch (id)
			{
				case NetworkIDs.IMAGE_NAME:
					handoutName = null;
					showOrRequestImage (message);
					break;

				case NetworkIDs.REPAINT:
					// The binary part of a "handout" repaint is the UTF-8 name of the handout
					// image.
					if (message == "handout")
					{
						handoutName = Encoding.UTF8.GetString (binary);
						Decoration = DecorationLevel.NONE;
						markers.Clear ();
						clearAllPositionMarkers ();
						showOrRequestImage (handoutName);
					}
					else if (message == "decoration")
						Decoration = (DecorationLevel)binary[0];
					else if (message == "reset")
					{
						handoutName = null;
						Decoration = DecorationLevel.NONE;
					}
					break;

				case NetworkIDs.ZOOM_FACTOR:
					ZoomFactor = BitConverter.ToDouble (binary, 0);
					break;

				case NetworkIDs.POINT:
					applyPoint (message, NetworkFrame.arrayToPoint (binary, 0));
					break;

				case NetworkIDs.MOUSE_STATE:
					// Only the mirrored mouse state changes here; masterMouseState returns it.
					serverMouseState = (MouseState)binary[0];
					raise_OnContentChange (Everything);
					break;

				case NetworkIDs.CALIBRATION_DATA:
					CalibrationData = BitConverter.ToDouble (binary, 0);
					break;

				case NetworkIDs.SELECTION:
				case NetworkIDs.SELECTION_POLY:
					applyFogOfWar (message, binary);
					break;

				case NetworkIDs.MARKER_FULL:
					applyFullMarker (binary);
					break;

				case NetworkIDs.MARKER_UPDATE:
					applyMarkerUpdate (binary);
					break;
			}
		}

		/// <summary>
		/// A cached image is shown at once. Otherwise its name becomes pending and an IMAGE_REQUEST
		/// is sent, and from then on handleMessage defers state messages.
		/// </summary>
		private void showOrRequestImage (string name)
		{
			Image img = (imageCache != null && imageCache.hasImage (name)) ? imageCache.getImage (name) : null;
			if (img != null)
				showImage (img, name);
			else
			{
				pendingImageName = name;
				send (NetworkIDs.IMAGE_REQUEST, name, null);
			}
		}

		/// <summary>
		/// An image that arrives is always cached, even if it no longer matches the pending name.
		/// </summary>
		private void receivedImage (string name, byte[] data)
		{
			// no data: the server does not have that image any more
			Image img = NetworkFrame.arrayToImage (data);
			if (img != null)
			{
				img.Tag = name;
				if (imageCache != null)
					imageCache.addImage (name, img);
			}

			// An image whose name does not match the one waited for is only cached and does not
			// resume deferred messages.
			if (name == pendingImageName)
			{
				pendingImageName = null;
				if (img != null)
					showImage (img, name);

				// replay what waited for the image, it may ask for another one
				while (pendingImageName == null && deferred.Count > 0)
				{
					byte[] msg = deferred[0];
					deferred.RemoveAt (0);
					string message;
					byte[] binary;
					NetworkFrame.parse (msg, out message, out binary);
					applyState ((NetworkIDs)msg[0], message, binary);
				}
			}
		}

		private void showImage (Image img, string name)
		{
			img.Tag = name;
			Image = img;

			// Shown after an IMAGE_NAME, handoutName is null, so this branch only runs for the
			// image named by a "handout" repaint.
			if (name == handoutName)
			{
				// a handout shows without fog, centred
				fowChangeAll (true);
				Center = new Point (img.Width / 2, img.Height / 2);
			}
			raise_OnContentChange (Everything);
		}

		private void applyPoint (string name, Point pt)
		{
			// nullValue in both coordinates stands for a cleared ruler point, which is how the
			// server's sendRulerPoint sends a null end.
			bool isNull = pt.X == NetworkBase.nullValue && pt.Y == NetworkBase.nullValue;
			Color col;
			string beaconName;

			switch (name)
			{
				case "center":
					Center = pt;
					break;
				case "size":
					serverSize = new Size (pt);
					break;
				case "markerStart":
					rulerStart = isNull ? null : (ValueType)pt;
					MarkerStart = rulerStart;
					break;
				case "markerEnd":
					rulerEnd = isNull ? null : (ValueType)pt;
					MarkerEnd = rulerEnd;
					break;
				default:
					// Any other name is tried as a beacon string; a string that is not a beacon is
					// ignored.
					if (NetworkFrame.stringToBeacon (name, out col, out beaconName))
						Beacon = new BeaconType (pt, beaconName, col);
					break;
			}
			raise_OnContentChange (Everything);
		}

		private void applyFogOfWar (string operation, byte[] binary)
		{
			// Without a FogOfWar on this control, fog messages are ignored.
			Selection fow = FogOfWar;
			if (fow == null)
				return;

			// "Mask" carries the whole mask as PNG bytes.
			if (operation == "Mask")
			{
				fow.setMask (NetworkFrame.arrayToImage (binary));
			}
			else if (operation == "add" || operation == "sub")
			{
				// Each point takes 8 bytes, so 24 bytes give 3 points; leftover bytes short of a
				// whole point are ignored.
				Point[] poly = new Point[binary.Length / 8];
				for (int i = 0; i < poly.Length; i++)
					poly[i] = NetworkFrame.arrayToPoint (binary, i * 8);
				if (operation == "add")
					fow.addPolygon (poly);
				else
					fow.subPolygon (poly);
			}
			else
			{
				// Any other operation carries a rectangle as four ints (left, top, right, bottom)
				// in the first 16 bytes.
				Rectangle rect = Rectangle.FromLTRB (BitConverter.ToInt32 (binary, 0), BitConverter.ToInt32 (binary, 4),
					BitConverter.ToInt32 (binary, 8), BitConverter.ToInt32 (binary, 12));
				switch (operation)
				{
					case "AddRect": fow.addRect (rect); break;
					case "SubRect": fow.subRect (rect); break;
					case "AddEllipse": fow.addEllipse (rect); break;
					case "SubEllipse": fow.subEllipse (rect); break;
				}
			}
			raise_OnContentChange (Everything);
		}

		/// <summary>
		/// Reads a marker as <see cref="NetworkingServer"/> encodes it and shows it, or updates the one shown.
		/// </summary>
		private void applyFullMarker (byte[] bin)
		{
			// Reads fields in the same order as createFullBinFromMarker writes them.
			BinaryReader reader = new BinaryReader (new MemoryStream (bin));
			int id = reader.ReadInt32 ();
			Marker.Style style = (Marker.Style)reader.ReadByte ();
			Color col = Color.FromArgb (reader.ReadInt32 ());
			int size = reader.ReadInt32 ();
			Point coord = new Point (reader.ReadInt32 (), reader.ReadInt32 ());
			Point a = new Point (reader.ReadInt32 (), reader.ReadInt32 ());
			Point b = new Point (reader.ReadInt32 (), reader.ReadInt32 ());
			Image pic = NetworkFrame.arrayToImage (reader.ReadBytes (reader.ReadInt32 ()));
			// The name has no length prefix and takes all the bytes left in the record.
			string name = Encoding.UTF8.GetString (reader.ReadBytes (bin.Length - (int)reader.BaseStream.Position));

			Marker m;
			// For a known id only colour, size, position, name and picture are replaced; style and
			// line endpoints stay as first received.
			if (markers.TryGetValue (id, out m))
			{
				m.Col = col;
				m.Size = size;
				m.Coord = coord;
				m.Name = name;
				m.Pic = pic;
				raise_OnContentChange (Everything);
				return;
			}

			// An Image-style marker without a picture is built as a plain Marker.
			if (style == Marker.Style.Line)
				m = new LineMarker (a, b, col);
			else if (style == Marker.Style.Image && pic != null)
				m = new ImageMarker (pic) { PixelSize = size, Coord = coord };
			else
				m = new Marker (style, col, size) { Coord = coord, Name = name, Pic = pic };
			markers[id] = m;
			insertMarker (m);
		}

		private void applyMarkerUpdate (byte[] bin)
		{
			// Layout: [int id][byte operation], followed by an 8-byte point for a move.
			int id = BitConverter.ToInt32 (bin, 0);
			Marker m;
			markers.TryGetValue (id, out m);

			switch (bin[4])
			{
				case 0:  // move
					if (m != null)
						m.Coord = NetworkFrame.arrayToPoint (bin, 5);
					raise_OnContentChange (Everything);
					break;
				case 1:  // delete
					if (m != null)
					{
						markers.Remove (id);
						removeMarker (m);
					}
					break;
				case 2:  // select
					// An unknown id passes null here.
					setActiveMarker (m);
					raise_OnContentChange (Everything);
					break;
				case 3:  // clear
					markers.Clear ();
					clearAllPositionMarkers ();
					break;
			}
		}

		/// <summary>
		/// Shows a received marker without starting to place it with the mouse.
		/// </summary>
		private void insertMarker (Marker m)
		{
			// The active marker and the ruler points are read before addMarker and set again
			// afterwards, so a received marker leaves both as they were.
			Marker active = getActiveMarker ();
			addMarker (m);
			cleanUp ();
			MarkerStart = rulerStart;
			MarkerEnd = rulerEnd;
			setActiveMarker (active);
		}
		#endregion
	}
}
