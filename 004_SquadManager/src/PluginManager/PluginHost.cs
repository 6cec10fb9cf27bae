/*
 * Connects the loaded plug-in objects with the program's actors. loadPlugins fills m_plugins.
 * addActor hooks each actor's glitch event and, for characters, its damage event, and these events
 * are then passed on to every plug-in. Plug-ins see actors only as CharacterInterface wrappers,
 * which getCharacter caches per actor; the same actor yields the same wrapper while it stays
 * cached. Each call into plug-in code sits in its own try block, so one failing plug-in stops
 * neither the others nor the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DicePoolServiceProvider;
using ImageViewer;
using SquadManagerPluginInterfaces;
using Squad_Manager.Actors;
using Squad_Manager.UI;

namespace PluginManager
{
    /// <summary>
    /// Loads the plug-ins from the folder "plugins" beside the program, hands them the callbacks and
    /// tells them of glitches and damage. Answers the plug-ins' questions from the program's actors.
    /// A plug-in that throws is reported in the status bar and does not stop the program.
    /// </summary>
    public class PluginHost : ISquadManagerPluginCallback, ISquadManagerPluginDebugCallback
    {
        /// <summary>
        /// Holds only plug-ins whose construction and callback hand-over succeeded.
        /// </summary>
        private readonly List<ISquadManagerPlugin> m_plugins = new List<ISquadManagerPlugin>();
        /// <summary>
        /// One wrapper per actor. getCharacter also adds wrappers for actors that were never passed
        /// to addActor.
        /// </summary>
        private readonly Dictionary<ActorManager, CharacterInterface> m_characters = new Dictionary<ActorManager, CharacterInterface>();
        /// <summary>
        /// For each character actor, the values last seen. damageChanged compares index 0 with stun
        /// and index 1 with overflow. An actor without an entry gets no damage notifications.
        /// </summary>
        private readonly Dictionary<ActorManager, int[]> m_lastDamage = new Dictionary<ActorManager, int[]>();

        public List<ISquadManagerPlugin> Plugins { get { return m_plugins; } }

        /// <returns>the number of plug-ins loaded</returns>
        public int loadPlugins()
        {
            string folder = Path.Combine(Form1.getRootDir(), "plugins");
            // A missing folder means no plug-ins and no error report.
            if (!Directory.Exists(folder))
                return 0;
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                // Outer try: a file that cannot be loaded, or whose types cannot be listed, is
                // reported by file name and skipped as a whole.
                try
                {
                    foreach (Type t in Assembly.LoadFrom(file).GetTypes())
                    {
                        // Only concrete types implementing ISquadManagerPlugin are used.
                        // Activator.CreateInstance needs a public parameterless constructor; a
                        // type without one fails inside the inner try.
                        if (t.IsAbstract || t.IsInterface || !typeof(ISquadManagerPlugin).IsAssignableFrom(t))
                            continue;
                        ISquadManagerPlugin plugin = null;
                        // Inner try: a failing type is reported by its name, and the file's other
                        // types still load.
                        try
                        {
                            plugin = (ISquadManagerPlugin)Activator.CreateInstance(t);
                            plugin.ReceiveCallbackInterface(this);
                            if (Form1.isDebugEnabled && plugin is ISquadManagerPluginDebug)
                                ((ISquadManagerPluginDebug)plugin).ReceiveDebugCallbackInterface(this);
                            // The plug-in is added last, so one whose callback hand-over threw is
                            // left out.
                            m_plugins.Add(plugin);
                        }
                        catch (Exception ex)
                        {
                            report(t.Name, ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    report(Path.GetFileName(file), ex);
                }
            }
            // This counts the whole list, so a second call also includes plug-ins from earlier
            // calls.
            return m_plugins.Count;
        }

        public string getName(ISquadManagerPlugin plugin)
        {
            try
            {
                // If the plug-in throws, the type name is used instead.
                return plugin.GetLocalizedName(Form1.getUICulture());
            }
            catch (Exception ex)
            {
                report(plugin.GetType().Name, ex);
                return plugin.GetType().Name;
            }
        }

        public UserControl getUI(ISquadManagerPlugin plugin)
        {
            try
            {
                // Returns null when the plug-in throws, so callers must handle null.
                return plugin.GetUI();
            }
            catch (Exception ex)
            {
                report(plugin.GetType().Name, ex);
                return null;
            }
        }

        public void addActor(ActorManager am)
        {
            // Adding the same actor again is ignored, so its events are never subscribed twice.
            if (m_characters.ContainsKey(am))
                return;
            m_characters[am] = new CharacterInterface { Actor = am };
            am.OnActorGlitched += actorGlitched;
            if (am.isCharManager() != null)
            {
                Character c = am.isCharManager().C;
                // The baseline is taken now, so damage the actor already has when added triggers
                // nothing.
                m_lastDamage[am] = new int[] { c.getCurrentDamage(true), c.getCurrentOverflow() };
                // The physical value from the event is not passed on. This handler captures am and
                // is never unsubscribed, so removeActor relies on damageChanged finding no
                // baseline.
                c.OnDamageChange += delegate(int physical, int stun, int overflow) { damageChanged(am, stun, overflow); };
            }
        }

        public void removeActor(ActorManager am)
        {
            // Remove returns false for unknown actors, so nothing is unsubscribed that was never
            // subscribed.
            if (!m_characters.Remove(am))
                return;
            am.OnActorGlitched -= actorGlitched;
            m_lastDamage.Remove(am);
        }

        private void actorGlitched(ActorManager am, bool critical, string contextHint)
        {
            CharacterInterface ci = getCharacter(am);
            foreach (ISquadManagerPlugin plugin in m_plugins)
            {
                try
                {
                    plugin.EventGlitchHappened(ci, critical, contextHint);
                }
                catch (Exception ex)
                {
                    report(plugin.GetType().Name, ex);
                }
            }
        }

        /// <summary>
        /// the plug-ins hear of it when the physical monitor overflows and on every 10 stun damage
        /// </summary>
        private void damageChanged(ActorManager am, int stun, int overflow)
        {
            int[] last;
            if (!m_lastDamage.TryGetValue(am, out last))
                return;
            // A notification fires when overflow rises or stun crosses a multiple of 10. For
            // example, 8 to 12 fires (1 > 0), 12 to 19 does not, and 19 to 20 does. Falling values
            // never fire.
            bool suffered = overflow > last[1] || stun / 10 > last[0] / 10;
            // The baseline is updated before the early return, so each change is compared with the
            // previous value rather than the last one notified.
            last[0] = stun;
            last[1] = overflow;
            if (!suffered)
                return;
            CharacterInterface ci = getCharacter(am);
            foreach (ISquadManagerPlugin plugin in m_plugins)
            {
                try
                {
                    plugin.EventDamageSuffered(ci);
                }
                catch (Exception ex)
                {
                    report(plugin.GetType().Name, ex);
                }
            }
        }

        private static void report(string source, Exception ex)
        {
            Form1.statusReport(String.Format(Messages.Error_0_, "Plug-in " + source + ": " + ex.Message));
        }

        private CharacterInterface getCharacter(ActorManager am)
        {
            // When no actor is selected (null), the plug-in gets null.
            if (am == null)
                return null;
            CharacterInterface ci;
            // The wrapper is created and stored on first request. This does not subscribe the
            // actor's events.
            if (!m_characters.TryGetValue(am, out ci))
            {
                ci = new CharacterInterface { Actor = am };
                m_characters[am] = ci;
            }
            return ci;
        }

        private static Marker markerOf(ISquadManagerCharacterInterface character)
        {
            CharacterInterface ci = character as CharacterInterface;
            // Only wrappers made by this host are understood. Any other
            // ISquadManagerCharacterInterface counts as having no marker.
            return (ci != null && ci.Actor.hasMarker) ? ci.Actor.getMarker() : null;
        }

        #region ISquadManagerPluginCallback Members

        public ISquadManagerCharacterInterface GetSelectedCharacter()
        {
            return getCharacter(Form1.getInstance().getSelectedActor());
        }

        public List<ISquadManagerCharacterInterface> GetTwoCharacters()
        {
            List<ISquadManagerCharacterInterface> result = new List<ISquadManagerCharacterInterface>();
            List<ActorManager> all = Form1.getInstance().getAllActors();
            // With fewer than two actors, no dialog is shown and the zero or one available are
            // returned.
            if (all.Count < 2)
            {
                foreach (ActorManager am in all)
                    result.Add(getCharacter(am));
                return result;
            }
            using (SelectTwoActors dlg = new SelectTwoActors(all, Form1.getInstance().getSelectedActor()))
            {
                // Cancelling the dialog yields an empty list.
                if (dlg.ShowDialog(Form1.getInstance()) == DialogResult.OK)
                    foreach (ActorManager am in dlg.SelectedActors())
                        result.Add(getCharacter(am));
            }
            return result;
        }

        public List<ISquadManagerCharacterInterface> GetAllCharacters()
        {
            List<ISquadManagerCharacterInterface> result = new List<ISquadManagerCharacterInterface>();
            foreach (ActorManager am in Form1.getInstance().getAllActors())
                result.Add(getCharacter(am));
            return result;
        }

        public ISquadManagerCharacterInterface GetClosestCharacter(ISquadManagerCharacterInterface reference)
        {
            ISquadManagerCharacterInterface closest = null;
            float best = float.MaxValue;
            if (markerOf(reference) == null)
                return null;
            foreach (ActorManager am in Form1.getInstance().getAllActors())
            {
                CharacterInterface ci = getCharacter(am);
                // Comparing by reference works because getCharacter hands out the cached wrapper.
                if (ci == reference || markerOf(ci) == null)
                    continue;
                float d = GetDistanceBetweenCharacters(reference, ci);
                // A -1 distance (uncalibrated map) is skipped, so the result is then null. On
                // ties, the first actor found wins.
                if (d >= 0 && d < best)
                {
                    best = d;
                    closest = ci;
                }
            }
            return closest;
        }

        /// <returns>the distance on the calibrated map, -1 if one of them has no marker on it or the map is not calibrated</returns>
        public float GetDistanceBetweenCharacters(ISquadManagerCharacterInterface A, ISquadManagerCharacterInterface B)
        {
            Marker a = markerOf(A), b = markerOf(B);
            if (a == null || b == null || !Form1.getInstance().getMasterLayout().IsCalibrated)
                return -1;
            return (float)Form1.getInstance().getMasterLayout().getCalibratedDistance(a, b);
        }

        public int RollSingleDie()
        {
            return DicePool.rollSingleDie();
        }

        #endregion

        #region ISquadManagerPluginDebugCallback Members

        public void Log(string message)
        {
            Form1.statusReport("Plug-in: " + message);
        }

        #endregion
    }
}
