using System;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;

namespace ImageViewer
{
	#region network event handler
	public delegate void ContentChangedHandler (Region roi);
	#endregion
	#region custom network event handler
	public interface ICustomDataHandler
	{
		void handleData(string messageName, byte[] messageData);
	}
	#endregion

	#region state and error handler
	public delegate void NetworkConnectionChanged (ConnectionState state);
	public delegate void NetworkTransferProgress (int percent);
	#endregion

	#region viewer event handler
	public delegate void ClickHandler (object sender, MouseEventArgs click, Point imageCoords);
	public delegate void DelegateHelper ();
	/// <summary>
	/// Passing ValueType boxes the struct, so handlers must unbox it to its concrete type.
	/// </summary>
	public delegate void MarkerChangedHandler (ValueType marker);
	public delegate void MouseStateChangedHandler (MouseState newState);
	/// <summary>
	/// The handler receives a pointer, so it can change the point in place before it is added; any
	/// code using this delegate must be compiled with unsafe code allowed.
	/// </summary>
	public unsafe delegate bool PointToBeAddedToPoly (Point* point);
	public delegate void PolygonPainted (Point[] poly);
	public delegate void PositionChangedHandler (int x, int y);
	public delegate void PositionMarkerChangedHandler (Marker marker);
	public delegate void SelectionChanged (ValueType rect);
	public delegate void SelectionPolyChanged (Point[] verts);
	public delegate void SignalHandler ();
	public delegate void UpdateFrequencyChangedHandler (bool displayingInRealtime);
	public delegate Point[] VisibilityRequestHandler (Point pt);
	public delegate void ZoomChangedHandler (double zoom);
	public delegate void fuDelegate (Region roi);
	#endregion

	/// <summary>
	/// The state of a network connection.
	/// </summary>
	public enum ConnectionState
	{
		NOT_CONNECTED = 0,
		CONNECTING = 1,
		CONNECTED = 2
	}

	/// <summary>
	/// The interaction modes of the mouse.
	/// </summary>
	public enum MouseState
	{
		NOTHING = 0,
		MARK = 1,
		SCALE = 2,
		ADD_SELECTION = 3,
		REMOVE_SELECTION = 4,
		ADD_BBRUSH = 5,
		REMOVE_BRUSH = 6,
		PLACE_MARKER = 7,
		ZOOM = 8,
		CONTEXT_MENU = 9,
		PAINT_POLY = 10
	}

	/// <summary>
	/// <see cref="NetworkingServer"/> as well as <see cref="NetworkingClient"/> are based on the idea of transferring the
	/// current <see cref="ImageViewerControl"/>'s state to a central computer or a number of clients in a structured manner.
	/// Therefore a number of protocol rules need to be briefly adhered to.
	/// </summary>
	public enum NetworkIDs
	{
		/// <summary>
		/// Every ID has an explicit number, so adding a member never shifts the others; a new ID
		/// needs a new, unused number.
		/// </summary>
		DISCONNECT = 0,
		POSITIVE_REPLY = 1,
		PING = 2,
		IMAGE_NAME = 3,
		IMAGE_REQUEST = 4,
		IMAGE = 5,
		REPAINT = 6,
		ZOOM_FACTOR = 7,
		POINT = 8,
		MOUSE_STATE = 9,
		SELECTION = 10,
		SELECTION_POLY = 11,
		MARKER_FULL = 12,
		MARKER_UPDATE = 13,
		CHARACTER = 14,
		CALIBRATION_DATA = 15,
		GENERIC_BINARY = 16
	}
}
