using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Squad_Manager.UI;

namespace Tests
{
    /// <summary> Squad Manager started as Program.Main does, with its application-data folder in a temp folder. </summary>
    static class SquadManagerStart
    {
        /// <summary> Options.initialize() as on a (re)start; returns the options file in the application-data folder. </summary>
        public static string startOptions(string appData)
        {
            // Both variables are set so SpecialFolder.ApplicationData resolves into appData; on
            // Unix .NET derives that folder from XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            Environment.SetEnvironmentVariable("APPDATA", appData);
            // Clearing these static flags lets each call read the options again as a new process
            // would, not keep state from an earlier test.
            typeof(Options).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            typeof(Options).GetField("readOnly", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Options.initialize();
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SquadManagerOptions.xml");
        }

        /// <summary> The main window as Main shows it, after the options were read from appData. </summary>
        public static Form1 startForm1(string appData)
        {
            startOptions(appData);
            Form1 f = new Form1(new string[0]);
            f.Show();
            // Processes the queued show and load messages so the form is ready before the test
            // inspects it.
            Application.DoEvents();
            return f;
        }

        /// <summary> A field of the object or of one of its base classes, whatever its access. </summary>
        public static T field<T>(object o, string name)
        {
            // Private fields of a base class are not returned through the derived type, so each
            // level of the hierarchy is searched on its own.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (fi != null) return (T)fi.GetValue(o);
            }
            throw new MissingFieldException(name);
        }
    }
}
