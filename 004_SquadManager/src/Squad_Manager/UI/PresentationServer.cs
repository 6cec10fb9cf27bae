/*
 * Wraps a NetworkingServer so the rest of the UI can drive client displays and react to client
 * activity. Changing the port or the listening flag tears the server down and builds a new one.
 * Events from the server are re-raised to this class's subscribers. Sounds go out in two steps: a
 * small named message is broadcast first, and when a message with a matching name comes back from
 * a client, the file's bytes are read from a static name-to-path map and sent to that client
 * alone. A single static status window edits the password and port, and its settings are applied
 * when it closes.
 */
namespace Squad_Manager.UI
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Net.Sockets;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using System.ComponentModel;

	using ImageViewer;

	using Squad_Manager.Technical;

	using SquadManagerPluginInterfaces;

	public class PresentationServer : NetworkingServer.ICustomDataHandlerServer, ImageViewer.ITransferredActorHandler
	{
		private int port;
		public const int defaultPort = 23000;
		private bool isListening;
		private string password;
		private static PresentationServer _inst;

		/// <summary>
		/// Example: "sound_door_loop" gives NAME "door" with LOOP matched, and "sound_door" gives
		/// NAME "door" with LOOP unmatched. The lazy +? lets the optional _loop suffix be captured
		/// by its own group instead of being absorbed into NAME.
		/// </summary>
		private static Regex soundRegEx = new Regex( "^sound_(?<NAME>.+?)(?<LOOP>_loop)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase );
		/// <summary>
		/// Keys are file names with the directory part removed, so a second file with the same name
		/// but a different folder replaces the first entry. The map is static and therefore shared
		/// by every instance.
		/// </summary>
		private static Dictionary<string, string> soundFilenameToPath = new Dictionary<string, string>();

		private NetworkingServer server;
		private NetworkLogger logger = new NetworkLogger();

		/// <summary>
		/// Set only while killServer closes the window, so that applyChanges, which runs on Closed,
		/// exits before applying any settings.
		/// </summary>
		private static bool ignoreStatusChanges = false;
		private static NetworkStatusWindow statusWindow = null;

		public static PresentationServer Instance { get { return _inst; } private set { _inst = value; } }

		public PresentationServer()
		{
			port = defaultPort;
			isListening = false;
			password = "";
			server = null;
			logger.Clear();

			// Each new construction replaces the previous value of Instance.
			Instance = this;
		}

		public void Dispose()
		{
			killServer();

			// Instance is cleared only if it still points here, so disposing an older object
			// leaves a newer instance registered.
			if( Instance == this )
				Instance = null;
		}

		protected void killServer()
		{
			isListening = false;

			if( server != null )
			{
				server.stopServer();
				server.Dispose();
				server = null;
				logger.Clear();
			}

			if( statusWindow != null )
			{
				ignoreStatusChanges = true;
				statusWindow.Close();
				ignoreStatusChanges = false;
				statusWindow = null;
			}

			// Both notifications fire even when no server was running, so subscribers always see
			// zero clients and a closed state after this call.
			if( OnConnectedClientsChange != null )
				OnConnectedClientsChange( 0 );
			if( OnServerClosed != null )
				OnServerClosed( this, new EventArgs() );
		}


		protected void restartServer()
		{
			// killServer sets isListening to false, so the requested state is saved first and
			// restored afterwards; a new server is built only when that state was true.
			bool old = isListening;
			killServer();
			isListening = old;

			if( isListening )
			{
				server = new NetworkingServer( password, port );
				server.OnNetworkError += displayNetworkError;
				server.OnInformationalFeedback += displayNetworkMessage;
				server.OnClientConnected += server_OnClientConnected;
				server.OnClientDisconnected += server_OnClientDisconnected;
				server.OnClientSizesChanged += server_OnClientSizesChanged;
				server.provideTransferredActorHandler( this );
				server.provideCustomDataHandler( this );
				server.setMaster( Form1.getInstance().getMasterLayout() );
				server.Logger = logger;

				if( OnServerOpened != null )
					OnServerOpened( this, new EventArgs() );
			}
		}

		private void server_OnClientConnected( int index, string name )
		{
			if( OnClientConnected != null )
				OnClientConnected( name );
		}

		private void server_OnClientDisconnected( string name )
		{
			if( OnClientDisconnect != null )
				OnClientDisconnect( name );
		}

		private void server_OnClientSizesChanged( object sender, EventArgs e )
		{
			if( OnClientSizesChanged != null )
				OnClientSizesChanged( sender, e );
		}

		public Size? minimumClientSize()
		{
			if( server == null )
				return null;

			return server.minimumClientSize();
		}

		public int NumberClients
		{
			get
			{
				if( server != null )
					return server.getNumClients();
				else
					return 0;
			}
		}
		public void kickClient( string name )
		{
			server.kickClient( name );
		}

		public string getClientName( int index )
		{
			// Checked against NumberClients, which is 0 when there is no server, so any index
			// throws in that case.
			if( server == null || index < 0 || index >= NumberClients )
				throw new IndexOutOfRangeException();

			return server.getConnectedClients()[index];
		}

		public int Port
		{
			get { return port; }
			set
			{
				port = value;
				// Every assignment restarts the server, even when the value has not changed.
				restartServer();
			}
		}

		public bool IsListening
		{
			get { return isListening; }
			set
			{
				isListening = value;
				restartServer();
			}
		}

		public string Password
		{
			get { return password; }
			// Setting this does not restart the server; applyChanges passes the new value to a
			// running server through changePassword.
			set { password = value; }
		}

		/// <summary>
		/// The value lives only on the server, so a value set while no server exists is discarded,
		/// and reading it without a server returns an empty string.
		/// </summary>
		public string WelcomeMessage { get { return server == null ? "" : server.WelcomeMessage; } set { if( server != null ) server.WelcomeMessage = value; } }

		protected void displayNetworkError( Exception ex )
		{
			DialogResult tempRes = MessageBox.Show( string.Format( Messages.ANetworkErrorOccured_0_1_, ex.Message, ex.GetType().ToString() ), Messages.NetworkError, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation );
			// Retry rebuilds the server with the current password and port; any other choice shuts
			// it down.
			if( tempRes == DialogResult.Retry )
			{
				restartServer();
			}
			else
			{
				killServer();
			}
		}

		public delegate void ConnectedClientsChangedHandler( int num );
		public delegate void ClientDisconnectedHandler( string name );
		public delegate void NewClientConnectedHandler( string name );
		public delegate void ActorReceivedHandler( string XmlTree, string clientName );

		public event ConnectedClientsChangedHandler OnConnectedClientsChange;
		public event NewClientConnectedHandler OnClientConnected;
		public event ClientDisconnectedHandler OnClientDisconnect;
		public event ActorReceivedHandler OnActorReceived;
		public event EventHandler OnServerClosed;
		public event EventHandler OnServerOpened;
		public event EventHandler OnClientSizesChanged;

		protected void displayNetworkMessage( string msg )
		{
			Form1.statusReport( msg );
			if( OnConnectedClientsChange != null )
				OnConnectedClientsChange( server.getNumClients() );

			if( statusWindow != null )
				statusWindow.setClientList( server.getConnectedClients() );
		}

		public void playSoundAtClients( string filename, bool loop )
		{
			string shortenedName = filename.Substring( filename.LastIndexOf( Path.DirectorySeparatorChar ) + 1 );
			FileStream stream = File.OpenRead( filename );
			if( stream.Length >= 10 * 1024 * 1024 ) // 10 mb is too much data being sent on a network.
			{
				long displaySize = stream.Length;
				int displayUnit = 1;
				// Integer division truncates. Example: 15,728,640 bytes becomes 15360 and then 15,
				// with displayUnit 3, so the message reports "15MB".
				while( displaySize > 1024 )
				{
					displaySize /= 1024;
					displayUnit++;
				}
				string unitstring;

				switch( displayUnit )
				{
					case 1:
						unitstring = " Bytes";
						break;
					case 2:
						unitstring = "KB";
						break;
					case 3:
						unitstring = "MB";
						break;
					case 4:
						unitstring = "GB";
						break;
					case 5:
						unitstring = "TB";
						break;
					default:
						unitstring = " Bytes";
						break;
				}
				Form1.statusReport( string.Format( Messages.TheChosenSoundfileIsTooLargeForTheNetwork_0_1_2_, displaySize, unitstring, shortenedName ) );
				stream.Close();
				return;
			}
			else
			{
				// Only a one-byte placeholder is broadcast under this name; the file contents are
				// sent later by handleServerData when a client sends a message with the same name.
				string messagename = "sound_" + shortenedName;
				if( loop )
					messagename += "_loop";

				// The path is registered even when no server is running.
				soundFilenameToPath[shortenedName] = filename;
				if( server != null )
					server.sendCustomDataToClients( messagename, new byte[1] );
			}
			stream.Close();
		}
		public void stopSoundAtClients()
		{
			string messagename = "sound_stop";
			if( server != null )
				server.sendCustomDataToClients( messagename, new byte[1] );
		}

		public void handleServerData( string messageName, byte[] messageData, TcpClient client )
		{
			Match soundMatch = soundRegEx.Match( messageName );
			if( soundMatch.Success )
			{
				string name = soundMatch.Groups["NAME"].Value;
				bool loop = soundMatch.Groups["LOOP"].Success;

				// A name with no registered file is ignored, so "sound_stop" arriving from a
				// client is dropped unless a file named "stop" was registered.
				if( !soundFilenameToPath.ContainsKey( name ) )
				{
					return;
				}

				string path = soundFilenameToPath[name];
				FileStream stream = File.OpenRead( path );
				// Registered files passed the 10 MB check in playSoundAtClients, so the int cast
				// holds their length.
				int filelength = (int)stream.Length;
				byte[] newData = new byte[filelength];
				stream.Read( newData, 0, filelength );
				stream.Close();
				// The original message name is reused, so the _loop suffix reaches the client
				// unchanged.
				server.sendCustomDataToClient( messageName, newData, client );
			}
		}

		public void showImageAtClients( Image image )
		{
			if( server != null )
				server.showImageAtClients( image );
		}

		public void setImageDecorationLevel( DecorationLevel level )
		{
			if( server != null )
				server.setDecorationAtClients( level );
		}

		public void showFloorplanAtClients()
		{
			if( server != null )
				server.resetAllClients();
		}

		protected void applyChanges( object sender, EventArgs e )
		{
			// The field is cleared first so that the next showStatusWindow creates a fresh window.
			statusWindow = null;

			if( ignoreStatusChanges )
				return;

			NetworkStatusWindow window = sender as NetworkStatusWindow;
			if( window.DialogResult == DialogResult.OK )
			{
				// The password is stored before any port change, so a restart triggered by the
				// Port setter already uses the new password.
				Password = window.Password;
				if( server != null )
					server.changePassword( Password );
				// Port is assigned only when it was changed in the window, because its setter
				// always restarts the server.
				if( window.portChanged() )
					Port = window.Port;
			}
			else if( window.DialogResult == DialogResult.Abort )
				closeServer( this, new CancelEventArgs() );
		}

		public void showStatusWindow()
		{
			// An existing window is reused; it is brought to focus if already visible, and shown
			// again otherwise.
			if( statusWindow == null )
			{
				statusWindow = new NetworkStatusWindow( password, port );
				statusWindow.kickRequest += kickClient;
				statusWindow.Closed += applyChanges;
				if( server != null )
					statusWindow.setClientList( server.getConnectedClients() );
			}
			if( statusWindow.Visible )
			{
				statusWindow.Focus();
			}
			else
			{
				statusWindow.Show( Form1.getInstance() );
			}
		}

		public void closeServer( object sender, CancelEventArgs e )
		{
			killServer();
		}

		public void DumpNetworkLogToStream( Stream output )
		{
			// Outside debug mode, the log is trimmed with a limit of 100 before it is written.
			if( !Form1.isDebugEnabled )
				logger.Trim( 100 );

			logger.writeToStream( output );
		}

		/// <summary>
		/// Forwards actor XML delivered through the ITransferredActorHandler interface to
		/// OnActorReceived subscribers, together with the sending client's name.
		/// </summary>
		public void handleActor( string xmlTree, string sourceClientName )
		{
			if( OnActorReceived != null )
				OnActorReceived( xmlTree, sourceClientName );
		}
	}
}
