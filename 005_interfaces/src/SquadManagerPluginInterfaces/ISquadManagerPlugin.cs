using System.Windows.Forms;
using System.Globalization;

namespace SquadManagerPluginInterfaces
{
    /// <summary>
    /// The debug and metadata interfaces are separate, so a plugin implements them alongside this
    /// one only if it needs them.
    /// </summary>
    public interface ISquadManagerPlugin
    {
        string GetLocalizedName(CultureInfo culture); // the name will appear in the plugin dropdown menu of the UI

        /// <summary>
        /// This is a Windows Forms control, so it must be accessed from the thread that created it.
        /// </summary>
        UserControl GetUI(); // returns the plugins UI

        void ReceiveCallbackInterface(ISquadManagerPluginCallback cb); // the SquadManager also provides an ISquadManagerPluginCallback object here


        bool EventGlitchHappened(ISquadManagerCharacterInterface actor, bool critical, string context); // is called after every test that rolls a glitch, returns true if the SquadManager should follow through with hazard automation
        bool EventDamageSuffered(ISquadManagerCharacterInterface actor); // is called when a member's physical monitor overflows and on every 10 stun damage

    }
}
