/*
 * Broadcasts the state of a master viewer control to TCP clients. setMaster subscribes to the
 * master's zoom, position, size, mouse, marker, calibration and fog-of-war events, and each
 * handler packs the change into a small byte payload sent to every client through
 * sendMessageToAllClients. Outgoing frames are built by actuallySend, and incoming ones are split
 * by receiveMessageFromClient, which also records when each client was last heard from. init
 * creates the shared client dictionaries and both mutexes before it starts the listening thread,
 * and Dispose stops that thread, detaches the master and closes every client.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ImageViewer
{
	#region network error handler
	public delegate void NetworkErrorHandler (Exception e);
	#endregion

	#region network handler
	public delegate void NetworkInformationalFeedback (string message);
	#endregion

	/// <summary>
	/// Implements the possibility of broadcasting an <see cref="ImageViewerControl"/>'s state through the network.
	/// </summary><remarks>
	/// The clients are able to receive the actual image as well as all alterations made to the blitted image (like
	/// zooming, selecting, marking, etc.).
	/// </remarks>
	public partial class NetworkingServer : ImageViewerControl
	{
		#region events
		public event NetworkErrorHandler OnNetworkError;
		public event NetworkInformationalFeedback OnInformationalFeedback;
		#endregion

		#region server information
		private TcpListener server;
		private int port;
		private string password;
		private string welcomeMessage;

		/// <summary>
		/// Client connections keyed by client name; the other per-client tables are keyed by the
		/// TcpClient taken from here.
		/// </summary>
		private Dictionary<string, TcpClient> connectedClients;
		/// <summary>
		/// Time of the last complete message read from each client, written by
		/// receiveMessageFromClient.
		/// </summary>
		private Dictionary<TcpClient, DateTime> lastLifeSign;
		/// <summary>
		/// Per-client byte count for the next message; receiveMessageFromClient sets it back to 0
		/// once a message is read.
		/// </summary>
		private Dictionary<TcpClient, int> expectedBytes;
		private List<TcpClient> pingedClients;  // clients who received a ping request, but have not yet responded
		#endregion

		#region current state variables
		/// <summary>
		/// Compared by reference in contentChanged, so only a different Image instance counts as a
		/// new image.
		/// </summary>
		private Image lastImage;  // last change we sent the clients
		#endregion

		#region derived handlers
		/// <summary>
		/// Provides the possibility to handle data besides the known contrains of <see cref="NetworkingServer"></see> and <see cref="NetworkingClient"></see> messages.
		/// </summary>
		public interface ICustomDataHandlerServer
		{
			void handleServerData (string messageName, byte[] messageData, TcpClient sender);
		}

		/// <summary>
		/// Only one handler is kept; a later provideCustomDataHandler call replaces it, and null
		/// removes it.
		/// </summary>
		private ICustomDataHandlerServer customDataHandler;
		#endregion

		#region networking thread stuff
		/// <summary>
		/// Built in init to split a login line into version, user and password-hash groups.
		/// </summary>
		private Regex regExLogin;

		private Thread listeningThread;
		/// <summary>
		/// kickClient takes clientListMutex first and this one second; other code that needs both
		/// should use the same order to avoid deadlock.
		/// </summary>
		private Mutex listeningThreadMutex;
		private Mutex clientListMutex;
		#endregion

		#region constructors
		/// <overloads>
		/// Constructs a new <see cref="NetworkingServer"/> with the given values. 
		/// </overloads>
		/// <param name="Port"></param>
		/// <param name="Password"></param>
		public NetworkingServer (string Password, int Port)
		{
			port = Port;
			password = Password;

			// If init throws, the base control is disposed before the exception is rethrown, so a
			// half-built server does not keep the control's resources.
			try
			{
				init ();
			}
			catch
			{
				base.Dispose (true);
				throw;
			}
		}

		/// <overloads>
		/// Constructs a new <see cref="NetworkingServer"/> with the given values. 
		/// </overloads>
		/// <param name="Password"></param>
		/// <remarks>
		/// The listening port is set to 23000.
		/// </remarks>
		public NetworkingServer (string Password)
		{
			// Same setup as the two-argument constructor, with the fixed default port.
			port = 23000;
			password = Password;

			try
			{
				init ();
			}
			catch
			{
				base.Dispose (true);
				throw;
			}
		}

		/// <overloads>
		/// Constructs a new <see cref="NetworkingServer"/> with the given values. 
		/// </overloads>
		/// <remarks>
		/// The listening port is set to 23000 and the password to an empty string.
		/// </remarks>
		public NetworkingServer ()
		{
			// Same setup again, with the default port and an empty password.
			port = 23000;
			password = "";

			try
			{
				init ();
			}
			catch
			{
				base.Dispose (true);
				throw;
			}
		}

		/// <summary>
		/// Releases and tears down this <see cref="NetworkingServer"/>.
		/// </summary>
		/// <param name="disposing">If false, we&#39;re just called from the finalizer.</param>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// Order matters: the listener is stopped first so it stops accepting clients, then
				// the master is detached so no more events arrive, and only then are the clients
				// closed.
				try
				{
					// some hideous array of code
					this.listeningThread.Abort ();
					Thread.Sleep (1);
					// setMaster(null) removes every event subscription from the current master.
					this.setMaster (null);

					this.killServer ();

					if (this.connectedClients is IDisposable) ((IDisposable)(this.connectedClients)).Dispose ();
					if (this.lastLifeSign is IDisposable) ((IDisposable)(this.lastLifeSign)).Dispose ();
					if (this.expectedBytes is IDisposable) ((IDisposable)(this.expectedBytes)).Dispose ();
					if (this.pingedClients is IDisposable) ((IDisposable)(this.pingedClients)).Dispose ();
				}
				finally
				{
					// In finally, so the base control is disposed even if tearing down the network
					// throws.
					base.Dispose (true);
				}
			}
			else
			{
				base.Dispose (false);
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Returns the number of connected clients.
		/// </summary>
		/// <returns>The number of connected clients.</returns>
		public int getNumClients ()
		{
			return connectedClients.Count;
		}

		public string[] getConnectedClients ()
		{
			// Sized from the current count, so the key copy below assumes no client is added in
			// between.
			string[] retval = new string[getNumClients ()];

			connectedClients.Keys.CopyTo (retval, 0);

			return retval;
		}

		public void changePassword (string newPass)
		{
			password = newPass;
		}

		/// <summary>
		/// Disconnects the specified client.
		/// </summary>
		/// <param name="name"></param>
		public void kickClient (string name)
		{
			TcpClient client;
			// For an unknown name TryGetValue leaves client null and nothing is sent or removed.
			connectedClients.TryGetValue (name, out client);

			if (client != null)
			{
				// The client gets a DISCONNECT message with a notice text before its socket is
				// closed.
				sendMessageToClient (client, NetworkIDs.DISCONNECT, "Sie wurden rausgeworfen.");

				// remove the client from the list of networked sensor
				clientListMutex.WaitOne ();
				listeningThreadMutex.WaitOne ();
				// The socket is closed before removeClient, and both happen while the two mutexes
				// are held.
				client.Close ();
				removeClient (name);
				listeningThreadMutex.ReleaseMutex ();
				clientListMutex.ReleaseMutex ();
			}
		}

		public void sendCustomDataToClients (string messageName, byte[] messageData)
		{
			// Payloads under 1024 bytes go to all clients on the calling thread. A payload of 1024
			// bytes or more starts one sending thread per client instead, so the caller does not
			// wait for large transfers.
			if (messageData.Length < 1024)
			{
				sendMessageToAllClients (NetworkIDs.GENERIC_BINARY, messageName, messageData);
			}
			else
			{
				clientListMutex.WaitOne ();
				foreach (TcpClient client in connectedClients.Values)
				{
					sendCustomDataToClient (messageName, messageData, client);
				}
				clientListMutex.ReleaseMutex ();
			}
		}

		public void sendCustomDataToClient (string messageName, byte[] messageData, TcpClient receiver)
		{
			// Each call starts a new thread running customDataThreadFunc, which takes receiver,
			// name and data as an object array in that order.
			Thread customDataSendingThread = new Thread (this.customDataThreadFunc);
			customDataSendingThread.Name = "ImageViewer::NetworkingServer customDataSendingThread";
			object[] parameters = { receiver, messageName, messageData };
			customDataSendingThread.Start (parameters);
		}

		public void provideCustomDataHandler (ICustomDataHandlerServer Handler)
		{
			customDataHandler = Handler;
		}
		#endregion

		#region overrides
		public override void setMaster (ImageViewerControl master)
		{
			// The old master's handlers are removed first so a previous master no longer sends
			// updates through this server.
			if (m_master != null)
			{
				// remove all the events first (if there are any)
				this.m_master.OnContentChange -= this.contentChanged;
				this.m_master.OnZoomChange -= this.zoomChanged;
				this.m_master.OnPositionChange -= this.positionChanged;
				this.m_master.Resize -= this.masterSizeChanged;

				this.m_master.OnMouseStateChange -= this.mouseStateChanged;
				this.m_master.OnMarkerStartChange -= this.markerStartChanged;
				this.m_master.OnMarkerEndChange -= this.markerEndChanged;
				this.m_master.OnNewBeacon -= this.gotNewBeacon;

				this.m_master.OnMarkerAdded -= this.positionMarkerAdded;
				this.m_master.OnMarkerMoved -= this.positionMarkerMoved;
				this.m_master.OnMarkerDeleted -= this.positionMarkerDeleted;
				this.m_master.OnMarkerSelected -= this.positionMarkerSelected;
				this.m_master.OnAllMarkersCleared -= this.positionMarkerCleared;

				this.m_master.OnCalibrated -= this.calibrationChanged;

				// Fog-of-war handlers are attached only if the master has a FogOfWar object when
				// setMaster runs.
				if (this.m_master.FogOfWar != null)
				{
					this.m_master.FogOfWar.OnSelectionRectAdded -= this.fowRectAdded;
					this.m_master.FogOfWar.OnSelectionRectRemoved -= this.fowRectRemoved;
					this.m_master.FogOfWar.OnSelectionEllAdded -= this.fowEllAdded;
					this.m_master.FogOfWar.OnSelectionEllRemoved -= this.fowEllRemoved;
					this.m_master.FogOfWar.OnSelectionPolyAdded -= this.fowPolyAdded;
					this.m_master.FogOfWar.OnSelectionPolyRemoved -= this.fowPolyRemoved;
				}
			}

			// move the pointer to the new control
			m_master = master;

			// insert all events for the new control
			if (master != null)
			{
				this.m_master.OnContentChange += this.contentChanged;
				this.m_master.OnZoomChange += this.zoomChanged;
				this.m_master.OnPositionChange += this.positionChanged;
				this.m_master.Resize += this.masterSizeChanged;

				this.m_master.OnMouseStateChange += this.mouseStateChanged;
				this.m_master.OnMarkerStartChange += this.markerStartChanged;
				this.m_master.OnMarkerEndChange += this.markerEndChanged;
				this.m_master.OnNewBeacon += this.gotNewBeacon;

				this.m_master.OnMarkerAdded += this.positionMarkerAdded;
				this.m_master.OnMarkerMoved += this.positionMarkerMoved;
				this.m_master.OnMarkerDeleted += this.positionMarkerDeleted;
				this.m_master.OnMarkerSelected += this.positionMarkerSelected;
				this.m_master.OnAllMarkersCleared += this.positionMarkerCleared;

				this.m_master.OnCalibrated += this.calibrationChanged;

				if (this.m_master.FogOfWar != null)
				{
					this.m_master.FogOfWar.OnSelectionRectAdded += this.fowRectAdded;
					this.m_master.FogOfWar.OnSelectionRectRemoved += this.fowRectRemoved;
					this.m_master.FogOfWar.OnSelectionEllAdded += this.fowEllAdded;
					this.m_master.FogOfWar.OnSelectionEllRemoved += this.fowEllRemoved;
					this.m_master.FogOfWar.OnSelectionPolyAdded += this.fowPolyAdded;
					this.m_master.FogOfWar.OnSelectionPolyRemoved += this.fowPolyRemoved;
				}

				// send the clients the data
				this.masterSizeChanged (null, null);
				this.contentChanged (Everything);
			}
		}
		#endregion

		public string WelcomeMessage
		{
			get	{ return welcomeMessage; }
			set	{ welcomeMessage = value; }
		}

		#region private methods
		/// <summary>
		/// Disconnects all clients from the server.
		/// </summary>
		protected void disconnectAllClients ()
		{
			this.sendMessageToAllClients (NetworkIDs.DISCONNECT, "Der Host hat die Verbindung beendet.");
		}

		protected void removeClient (string name)
		{
			// The TcpClient must be looked up before the name is removed. An unknown name makes
			// the indexer throw KeyNotFoundException.
			lastLifeSign.Remove (connectedClients[name]);
			expectedBytes.Remove (connectedClients[name]);
			connectedClients.Remove (name);
			if (OnInformationalFeedback != null)
				OnInformationalFeedback (name + " hat die Verbindung beendet.");
		}

		/// <summary>
		/// Unpacks receiver, image name and bytes from the parameter array and sends them as one
		/// IMAGE message. Errors go to OnNetworkError so they do not escape the worker thread.
		/// </summary>
		protected void largeDataThreadFunc (object parameters)
		{
			try
			{
				object[] parA = (object[])parameters;
				sendMessageToClient ((TcpClient)(parA[0]), NetworkIDs.IMAGE, (string)(parA[1]), (byte[])(parA[2]));
			}
			catch (Exception e)
			{
				if (OnNetworkError != null)
					OnNetworkError (e);
			}
		}

		protected void sendMessageToAllClients (NetworkIDs id, string message, byte[] binary)
		{
			// The client list is held for the whole loop so code that also takes clientListMutex
			// cannot add or remove clients mid-iteration.
			clientListMutex.WaitOne ();
			foreach (TcpClient client in connectedClients.Values)
				sendMessageToClient (client, id, message, binary);
			clientListMutex.ReleaseMutex ();
		}

		protected void sendMessageToAllClients (NetworkIDs id, byte[] binary)
		{
			clientListMutex.WaitOne ();
			foreach (TcpClient client in connectedClients.Values)
				sendMessageToClient (client, id, binary);
			clientListMutex.ReleaseMutex ();
		}

		protected void sendMessageToAllClients (NetworkIDs id, string message)
		{
			clientListMutex.WaitOne ();
			foreach (TcpClient client in connectedClients.Values)
				sendMessageToClient (client, id, message);
			clientListMutex.ReleaseMutex ();
		}

		/// <summary>
		/// The caller must leave the first 5 bytes of buffer free. Bytes 0 to 3 get the frame
		/// length excluding themselves and byte 4 the message id; a 13-byte buffer, for example,
		/// carries the length 9.
		/// </summary>
		protected unsafe void actuallySend (TcpClient recv, NetworkIDs* id, byte[] buffer)
		{
			// store the command type
			buffer[4] = (byte)(*id);

			// get the number of bytes in the whole message minus the leading 4 bytes and store them there
			BitConverter.GetBytes ((uint)(buffer.Length - 4)).CopyTo (buffer, 0);

			// now send it over the network...
			if (recv.Connected)	// this will also check whether recv == null
				recv.GetStream ().Write (buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Reads up to expected bytes and stops early if the stream reports no more data. If
		/// nothing at all is read, it returns with id, message and binary unchanged and does not
		/// record a life sign.
		/// </summary>
		protected unsafe void receiveMessageFromClient (TcpClient sender, NetworkIDs* id, ref string message, ref byte[] binary, int expected)
		{
			// read it...
			byte[] recvBuffer = new byte[expected];
			int totalNumBytesRead = 0;
			while (totalNumBytesRead < recvBuffer.Length)
			{
				int numBytesRead = sender.GetStream ().Read (recvBuffer, totalNumBytesRead, recvBuffer.Length - totalNumBytesRead);
				if (numBytesRead <= 0)
					break;
				totalNumBytesRead += numBytesRead;
			}
			if (totalNumBytesRead == 0)
				return;

			// get the command indentifier and the message
			*id = (NetworkIDs)recvBuffer[0];
			message = Encoding.UTF8.GetString (recvBuffer, 1, totalNumBytesRead - 1);

			// by default everything behind the command identifier is the binary data
			byte[] tempBin = new byte[totalNumBytesRead - 1];
			binary = tempBin;
			Array.Copy (recvBuffer, 1, tempBin, 0, totalNumBytesRead - 1);

			switch (*id)
			{
				// A POINT payload is 8 binary bytes followed by a name. With 15 bytes read, for
				// example, bytes 1 to 8 become binary and the 6 bytes from index 9 become the
				// name. With 9 bytes or fewer the default split is kept.
				case NetworkIDs.POINT:
					// point messages carry 8 bytes of binary data in front of the string
					if (totalNumBytesRead > 9)
					{
						message = Encoding.UTF8.GetString (recvBuffer, 9, totalNumBytesRead - 9);
						binary = null;
						byte[] tempBin2 = new byte[8];
						binary = tempBin2;
						Array.Copy (recvBuffer, 1, tempBin2, 0, 8);
					}
					break;

				// A GENERIC_BINARY payload holds a 4-byte length at index 1, then that many binary
				// bytes, then the message name. With 20 bytes read and a length of 10, binary is
				// bytes 5 to 14 and the name is the 5 bytes from index 15. A negative or too-large
				// length keeps the default split.
				case NetworkIDs.GENERIC_BINARY:
					{
						if (totalNumBytesRead < 5)
							break;
						int binaryLength = BitConverter.ToInt32 (recvBuffer, 1);
						if (binaryLength < 0 || binaryLength > totalNumBytesRead - 5)
							break;

						binary = null;
						byte[] tempBin2 = new byte[binaryLength];
						binary = tempBin2;

						// copy the whole binary data of the known length
						Array.Copy (recvBuffer, 5, tempBin2, 0, binaryLength);

						// copy the rest as a string
						int messageStart = (binaryLength) + 5;
						message = Encoding.UTF8.GetString (recvBuffer, messageStart, totalNumBytesRead - messageStart);
					}
					break;
			}

			// life sign
			DateTime now = DateTime.Now;
			// Every successfully read message counts as a life sign, whatever its id.
			lastLifeSign[sender] = now;

			// reset the expected bytes number
			expectedBytes[sender] = 0;
		}

		protected void contentChanged (Region roi)
		{
			// Nothing is sent when the old and new image are both null. A change to null updates
			// lastImage but sends no name.
			Image tmp = lastImage;
			if (tmp != null || m_master.Image != null)
			{
				// new image and new name
				if (tmp != m_master.Image)
				{
					string name;

					if (m_master.Image != null)
					{
						// Images without a Tag get a generated name made of hash code, height and
						// width in hex; a 640x480 image gives "tmp_<hash>_1e0_280.png". The Tag is
						// stored on the image, so the same image keeps the same name.
						if (m_master.Image.Tag == null)
							m_master.Image.Tag = String.Format ("tmp_{0:x}_{1:x}_{2:x}.png", m_master.Image.GetHashCode(), m_master.Image.Height, m_master.Image.Width);
						name = (string)(m_master.Image.Tag);

						// now send it...
						sendMessageToAllClients (NetworkIDs.IMAGE_NAME, name);

						// prepare to update the lastImage variable
					}

					// Updated even when the new image is null, so a later image always counts as a
					// change.
					lastImage = m_master.Image;

					// also reselect the FOW regions
					if (m_master.FogOfWar != null)
					{
						m_master.FogOfWar.OnSelectionRectAdded -= this.fowRectAdded;
						m_master.FogOfWar.OnSelectionRectRemoved -= this.fowRectRemoved;
						m_master.FogOfWar.OnSelectionEllAdded -= this.fowEllAdded;
						m_master.FogOfWar.OnSelectionEllRemoved -= this.fowEllRemoved;
						m_master.FogOfWar.OnSelectionPolyAdded -= this.fowPolyAdded;
						m_master.FogOfWar.OnSelectionPolyRemoved -= this.fowPolyRemoved;
						m_master.FogOfWar.OnSelectionRectAdded += this.fowRectAdded;
						m_master.FogOfWar.OnSelectionRectRemoved += this.fowRectRemoved;
						m_master.FogOfWar.OnSelectionEllAdded += this.fowEllAdded;
						m_master.FogOfWar.OnSelectionEllRemoved += this.fowEllRemoved;
						m_master.FogOfWar.OnSelectionPolyAdded += this.fowPolyAdded;
						m_master.FogOfWar.OnSelectionPolyRemoved += this.fowPolyRemoved;
					}
				}
			}
		}

		protected void zoomChanged (double zoom)
		{
			// The zoom factor is sent as the 8 bytes of the double.
			byte[] buffer = new byte[8];
			BitConverter.GetBytes (zoom).CopyTo (buffer, 0);
			sendMessageToAllClients (NetworkIDs.ZOOM_FACTOR, buffer);
		}

		protected void positionChanged (int x, int y)
		{
			// X goes in bytes 0 to 3 and Y in bytes 4 to 7, labelled "center" in the message text.
			byte[] buffer = new byte[8];
			BitConverter.GetBytes (x).CopyTo (buffer, 0);
			BitConverter.GetBytes (y).CopyTo (buffer, 4);
			sendMessageToAllClients (NetworkIDs.POINT, "center", buffer);
		}

		/// <summary>
		/// The four rectangle and ellipse handlers differ only in the label that tells clients
		/// whether the shape is added to or removed from the selection.
		/// </summary>
		protected void fowRectAdded (System.ValueType rect)
		{
			sendMessageToAllClients (NetworkIDs.SELECTION, "AddRect", rectToArray (rect));
		}

		protected void fowRectRemoved (System.ValueType rect)
		{
			sendMessageToAllClients (NetworkIDs.SELECTION, "SubRect", rectToArray (rect));
		}

		protected void fowEllAdded (System.ValueType rect)
		{
			sendMessageToAllClients (NetworkIDs.SELECTION, "AddEllipse", rectToArray (rect));
		}

		protected void fowEllRemoved (System.ValueType rect)
		{
			sendMessageToAllClients (NetworkIDs.SELECTION, "SubEllipse", rectToArray (rect));
		}

		protected void fowPolyAdded (Point[] poly)
		{
			// Polygons with fewer than 3 vertices enclose no area and are not sent.
			if (poly != null && poly.Length >= 3)
				sendMessageToAllClients (NetworkIDs.SELECTION_POLY, "add", polyToArray (poly));
		}

		protected void fowPolyRemoved (Point[] poly)
		{
			if (poly != null && poly.Length >= 3)
				sendMessageToAllClients (NetworkIDs.SELECTION_POLY, "sub", polyToArray (poly));
		}

		/// <summary>
		/// Packs each vertex as X then Y in 4 bytes each, so 3 points take 24 bytes.
		/// </summary>
		protected static byte[] polyToArray (Point[] poly)
		{
			int numBytes = poly.Length * 8;
			byte[] buffer = new byte[numBytes];

			int iAt = 0, i = 0;
			while (i < poly.Length)
			{
				Point pt = poly[i];
				BitConverter.GetBytes (pt.X).CopyTo (buffer, iAt);
				iAt += 4;
				BitConverter.GetBytes (pt.Y).CopyTo (buffer, iAt);
				iAt += 4;

				i++;
			}

			return buffer;
		}

		protected void masterSizeChanged (object sender, EventArgs e)
		{
			Size cur = m_master.Size;
			// The explicit Size-to-Point conversion puts Width in X and Height in Y, and these go
			// out labelled "size".
			Point pt = (Point)cur;

			byte[] bin = new byte[8];
			BitConverter.GetBytes (pt.X).CopyTo (bin, 0);
			BitConverter.GetBytes (pt.Y).CopyTo (bin, 4);

			sendMessageToAllClients (NetworkIDs.POINT, "size", bin);
		}

		protected void mouseStateChanged (MouseState newState)
		{
			// Only MARK is passed on from the master; every other state is sent as NOTHING. If
			// this control is already in MARK and has a ruler, it stays in MARK whatever the
			// master reports, so a master switching to ZOOM still sends MARK then.
			MouseState curState = newState;

			if (newState != MouseState.MARK)
				curState = MouseState.NOTHING;
			if (myMouseState == MouseState.MARK && masterRuler != null)
				curState = myMouseState;  // my state supersedes the current master's state

			myMouseState = curState;
			// The state travels as a single byte.
			byte[] buffer = { (byte)curState };
			sendMessageToAllClients (NetworkIDs.MOUSE_STATE, buffer);
		}

		protected void positionMarkerAdded (Marker m)
		{
			if (m != null)
			{
				byte[] bin = createFullBinFromMarker (m);

				this.sendMessageToAllClients (NetworkIDs.MARKER_FULL, bin);
			}
		}

		protected void positionMarkerDeleted (Marker m)
		{
			if (m != null)
			{
				// MARKER_UPDATE payloads are the marker's 4-byte hash code followed by an
				// operation byte: 1 delete, 2 select, 3 clear.
				byte[] bin = new byte[5];
				BitConverter.GetBytes ((int)m.GetHashCode ()).CopyTo (bin, 0);
				bin[4] = 1;  // delete

				this.sendMessageToAllClients (NetworkIDs.MARKER_UPDATE, bin);
			}
		}

		protected void positionMarkerSelected (Marker m)
		{
			// A hash of -1 means no marker is selected.
			int hashval = -1;

			if (m != null)
				hashval = m.GetHashCode ();

			byte[] bin = new byte[5];
			BitConverter.GetBytes ((int)hashval).CopyTo (bin, 0);
			bin[4] = 2;  // select

			this.sendMessageToAllClients (NetworkIDs.MARKER_UPDATE, bin);
		}

		protected void positionMarkerCleared (Marker m)
		{
			// Clearing ignores the marker argument and always sends hash -1.
			byte[] bin = new byte[5];
			BitConverter.GetBytes ((int)(-1)).CopyTo (bin, 0);
			bin[4] = 3;  // clear

			this.sendMessageToAllClients (NetworkIDs.MARKER_UPDATE, bin);
		}

		protected void calibrationChanged ()
		{
			// Nothing is sent while the control is uncalibrated.
			if (IsCalibrated)
			{
				byte[] bin = new byte[8];
				BitConverter.GetBytes (CalibrationData).CopyTo (bin, 0);
				sendMessageToAllClients (NetworkIDs.CALIBRATION_DATA, bin);
			}
		}
		#endregion

		#region thread funcs
		private void init ()
		{
			connectedClients = new Dictionary<string, TcpClient>();
			lastLifeSign = new Dictionary<TcpClient, DateTime>();
			expectedBytes = new Dictionary<TcpClient, int>();
			pingedClients = new List<TcpClient>();
			welcomeMessage = "";	// pretty dumb, but eh

			lastImage = null;

			customDataHandler = null;

			// Matches a fixed program tag, then "v" with a decimal version, "User=" and "Pass="
			// fields; matching ignores case.
			regExLogin = new Regex(
				"^SquadManagerImageViewer v(?<VER>\\d+) User=(?<USER>.+) Pass=(?<PASS_HASH>.+)$",
				RegexOptions.Compiled | RegexOptions.IgnoreCase
			);

			clientListMutex = new Mutex();
			listeningThreadMutex = new Mutex();

			// The thread is started last so every collection and mutex it uses already exists.
			Thread newThread = new Thread (this.listeningThreadFunc);
			listeningThread = newThread;

			newThread.Name = "ImageViewer::NetworkingServer Thread";
			listeningThread.Start ();
		}

		/// <summary>
		/// Closes the listening socket.
		/// </summary>
		private void killServer ()
		{
			// Clients receive a DISCONNECT notice before their sockets close, and then the
			// listener is stopped. The four collections are cleared even if no listener was
			// running.
			if (server != null)
			{
				disconnectAllClients ();
				foreach (TcpClient cl in connectedClients.Values)
				{
					if (cl.Connected)
						cl.Close ();
				}

				server.Stop ();
				if (server is IDisposable)
					((IDisposable)server).Dispose ();
				server = null;
			}

			connectedClients.Clear ();
			lastLifeSign.Clear ();
			expectedBytes.Clear ();
			pingedClients.Clear ();
		}

		/// <summary>
		/// Unpacks receiver, name and data in the order sendCustomDataToClient packs them and sends
		/// one GENERIC_BINARY message. Exceptions are passed to OnNetworkError because one left
		/// unhandled on this worker thread would end the process.
		/// </summary>
		private void customDataThreadFunc (object parameters)
		{
			try
			{
				object[] parA = (object[])parameters;
				sendMessageToClient ((TcpClient)(parA[0]), NetworkIDs.GENERIC_BINARY, (string)(parA[1]), (byte[])(parA[2]));
			}
			catch (Exception e)
			{
				if (OnNetworkError != null)
					OnNetworkError (e);
			}
		}
		#endregion
	}
}
