namespace SquadManagerPluginInterfaces
{
    /// <summary>
    /// A plugin implements this besides ISquadManagerPlugin to receive a logger.
    /// </summary>
    public interface ISquadManagerPluginDebug
    {
        void ReceiveDebugCallbackInterface(ISquadManagerPluginDebugCallback cb); // the SquadManager also provides a ISquadManagerPluginDebugCallback object here
    }
}
