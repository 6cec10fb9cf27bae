/*
 * Defines a byte-backed four-step decoration scale and callback signatures for beacon changes and
 * network clients connecting or disconnecting.
 */
namespace ImageViewer
{
    public enum DecorationLevel : byte
    {
        NONE = 0,
        SUBTLE = 1,
        HEAVY = 2,
        ANIMATED = 3
    }

    public delegate void BeaconChangedHandler(ImageViewerControl.BeaconType beacon);

    public delegate void NetworkClientConnected(int index, string name);

    public delegate void NetworkClientDisconnected(string name);
}
