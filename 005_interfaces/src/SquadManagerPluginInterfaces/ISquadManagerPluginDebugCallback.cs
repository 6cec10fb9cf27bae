/*
 * One-method logging channel that a plugin receives through ReceiveDebugCallbackInterface.
 */
namespace SquadManagerPluginInterfaces
{
    public interface ISquadManagerPluginDebugCallback
    {
        void Log(string message);
    }
}
