/*
 * A sample plug-in that shows a button and a read-only text box. Clicking the button queries the
 * host's callback interface and lists the selected character, all characters, the character
 * closest to the selection, and a die roll. Glitch and damage events are appended to the same box.
 * The host hands over the callback objects through the Receive methods. The user interface is
 * built lazily, once, on the first GetUI call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SquadManagerPluginInterfaces;

namespace ExamplePlugin
{
    /// <summary>
    /// A short example: asks Squad Manager for the selected character, all characters, the closest one
    /// and a die, and writes the answers and the glitches and damage it hears of into its control.
    /// </summary>
    public class ExamplePlugin : ISquadManagerPlugin, ISquadManagerPluginDebug
    {
        /// <summary>
        /// Ask dereferences this without a check, so ReceiveCallbackInterface must run before the
        /// button is clicked.
        /// </summary>
        private ISquadManagerPluginCallback m_cb;
        /// <summary>
        /// This is optional: Ask writes its log entry only when it has been received.
        /// </summary>
        private ISquadManagerPluginDebugCallback m_debug;
        private UserControl m_ui;
        private TextBox m_output;

        public string GetLocalizedName(CultureInfo culture)
        {
            return culture.TwoLetterISOLanguageName == "de" ? "Beispiel-Plug-in" : "Example plug-in";
        }

        public UserControl GetUI()
        {
            // The control is created once; later calls return the same instance.
            if (m_ui == null)
            {
                m_ui = new UserControl { Size = new Size(260, 200) };
                Button ask = new Button { Text = "Abfragen", Dock = DockStyle.Top };
                m_output = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
                ask.Click += delegate { m_output.Text = Ask(); };
                // Docking is laid out in reverse order of adding, so the Fill box added first
                // takes the space left below the top-docked button.
                m_ui.Controls.Add(m_output);
                m_ui.Controls.Add(ask);
            }
            return m_ui;
        }

        public void ReceiveCallbackInterface(ISquadManagerPluginCallback cb) { m_cb = cb; }

        public void ReceiveDebugCallbackInterface(ISquadManagerPluginDebugCallback cb) { m_debug = cb; }

        /// <summary> what the callback answers, one line each </summary>
        public string Ask()
        {
            List<string> lines = new List<string>();
            ISquadManagerCharacterInterface selected = m_cb.GetSelectedCharacter();
            lines.Add("Ausgewählt: " + (selected == null ? "-" : selected.Name));
            List<string> names = m_cb.GetAllCharacters().ConvertAll(c => c.Name);
            lines.Add("Alle: " + string.Join(", ", names.ToArray()));
            // The closest character can only be looked up when something is selected, and it is
            // listed only if one is found.
            if (selected != null)
            {
                ISquadManagerCharacterInterface closest = m_cb.GetClosestCharacter(selected);
                if (closest != null)
                    lines.Add(string.Format("Am nächsten: {0} ({1:0.0} m)", closest.Name, m_cb.GetDistanceBetweenCharacters(selected, closest)));
            }
            lines.Add("Würfel: " + m_cb.RollSingleDie());
            // Only the first line, the selected character, is logged.
            if (m_debug != null)
                m_debug.Log(lines[0]);
            return string.Join(Environment.NewLine, lines.ToArray());
        }

        public bool EventGlitchHappened(ISquadManagerCharacterInterface actor, bool critical, string context)
        {
            // The critical flag inserts an extra word, e.g. "Ann: kritischer Patzer (Schießen)"
            // versus "Ann: Patzer (Schießen)".
            Note(string.Format("{0}: {1}Patzer ({2})", actor.Name, critical ? "kritischer " : "", context));
            return false;
        }

        public bool EventDamageSuffered(ISquadManagerCharacterInterface actor)
        {
            ConditionMonitor m = actor.GetDamage();
            // Each track is shown as current over maximum, e.g. "2/10".
            Note(string.Format("{0}: Schaden {1}/{2} geistig, {3}/{4} körperlich", actor.Name, m.Stun, m.StunMax, m.Physical, m.PhysicalMax));
            return false;
        }

        private void Note(string line)
        {
            // Events that arrive before GetUI has created the text box are dropped.
            if (m_output != null)
                m_output.AppendText(line + Environment.NewLine);
        }
    }
}
