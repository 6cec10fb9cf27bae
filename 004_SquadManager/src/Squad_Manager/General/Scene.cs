using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

using Squad_Manager.UI;
using Squad_Manager.Actors;
using ImageViewer;
using UmbraImageLib;

namespace Squad_Manager.General
{
    /// <summary> Represents an entire scene. Note that this class is not static;
    /// it has to be explicitly instanced before use. </summary>
    public class Scene
    {
        #region Members,Ctors and Init
        /// <summary> List of actors that are in this scene. Data structures are defined. </summary>
        private List<ActorManager> m_actors;

        /// <summary> List of external actions that are in this scene. Data structure
        /// is here defined. </summary>
        private List<string> m_actions;

        /// <summary> Contains a link to the floorplan Image. </summary>
        private string m_floorplan;

        /// <summary> Collection of markers. These are painted onto the floorplan. </summary>
        private List<Marker> m_markers;

        /// <summary> Popup notes. </summary>
        private string m_notes;

        /// <summary> The name of this scene. </summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                // These setters only call touch() on a real change, so assigning the same value
                // leaves Saved alone.
                if (m_name != value)
                {
                    m_name = value;
                    touch();
                }
            }
        }

        /// <summary> The name of this scene. </summary>
        private string m_name;

        public string Floorplan
        {
            get { return m_floorplan; }
            set
            {
                if (m_floorplan != value)
                {
                    m_floorplan = value;
                    touch();
                }
            }
        }
        public string Notes
        {
            get { return m_notes; }
            set
            {
                if (m_notes != value)
                {
                    m_notes = value;
                    touch();
                }
            }
        }

        /// <summary> Initialize new scene. </summary>
        public Scene()
        {
            init();
        }

        /// <summary> The file this scene was loaded from or saved to; may be null. </summary>
        private string m_myFilename;

        /// <summary> Initialize new scene from a given file. </summary>
        public Scene(string filename)
        {
            // init() runs first so that a failed open still leaves empty lists. The filename is
            // set before loadFromFile because relative paths inside the file are resolved against
            // its directory.
            init();
            Stream st = null;
            try
            {
                st = new FileStream(filename, FileMode.Open, FileAccess.Read);
                m_myFilename = filename;
                loadFromFile(st);
            }
            catch { m_myFilename = null; }
            // The stream is closed whether loading succeeded or not. loadFromFile reports its own
            // errors and does not rethrow.
            if (st != null)
                st.Close();
        }
        #endregion

        #region Saved/modified handling
        /// <summary> A new-value event is fired when Saved changes. </summary>
        public event EventHandler OnSavedChanged;

        /// <summary> Whenever this scene changes, saved becomes false. </summary>
        private bool m_saved;

        /// <summary> True if no changes were made to this scene. Changing it
        /// fires an event. </summary>
        public bool Saved
        {
            get { return m_saved; }
            set
            {
                // OnSavedChanged fires only on an actual transition, not on every assignment.
                if (m_saved != value)
                {
                    m_saved = value;
                    if (OnSavedChanged != null)
                        OnSavedChanged(this, new EventArgs());
                }
            }
        }

        /// <summary> SavedFilename may be null. </summary>
        public string SavedFilename
        {
            get { return m_myFilename; }
            set { m_myFilename = value; }
        }
        #endregion

        /// <summary>
        /// This is a static helping function to make any filename secure for windows. It's used
        /// temporaryly inside this class.
        /// </summary>
        /// <param name="unsecureFilename">Filename that might contain invalid char sequences for
        /// the current filesystem.</param>
        /// <returns> Returns the reduced filename. </returns>
        public static string secureFilename(string unsecureFilename)
        {
            // Removes every occurrence of each invalid character rather than replacing it. On
            // Windows "a:b?c" becomes "abc". A name made only of invalid characters becomes empty.
            string ret = unsecureFilename;
            char[] invC = System.IO.Path.GetInvalidFileNameChars();
            int i;
            foreach (char c in invC)
            {
                i = ret.IndexOf(c);
                while (i >= 0)
                {
                    ret = ret.Remove(i, 1);
                    i = ret.IndexOf(c);
                }
            }
            return ret;
        }

        /// <summary> Saves the complete scene to the given file. </summary> 
        /// <param name="filename">Save to this file.</param>
        public void saveToFile(string filename)
        {
            // Text still open in the notes editor is taken over first, so it is written even
            // before that window closes. The fields are set directly, which does not call touch().
            if (m_notesEditor != null)
            {
                m_name = m_notesEditor.SceneName;
                m_notes = m_notesEditor.Notes;
            }

            // An autosave is recognised only by exact string equality with getAutosaveFilename().
            bool isAutosave = filename == getAutosaveFilename();
            // dirname ends with a separator, so stripping it as a prefix leaves a relative name
            // with no leading separator.
            string dirname = Path.GetDirectoryName(filename) + Path.DirectorySeparatorChar;
            try
            {
                XmlTextWriter writer = new XmlTextWriter(filename, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 1;
                writer.IndentChar = '\t';
                writer.WriteStartDocument(true);

                writer.WriteStartElement("", "SRSquadManager", "http://www.squadtool.example/sr/squad_manager");
                
                //Write scene settings
                writer.WriteStartElement("", "Scene", "http://www.squadtool.example/sr/squad_manager");
                writer.WriteComment(string.Format(Messages.ExportedOn_0_by_1_v_2_,
                    DateTime.Now, Application.ProductName, Application.ProductVersion));
                // On an autosave a blank name is simply left out. On a normal save it becomes the
                // file name without extension, e.g. "raid.srscene" gives "raid". m_name itself is
                // changed, so subDir below uses it.
                if (!isAutosave || !string.IsNullOrWhiteSpace(m_name))
                {
                    if (string.IsNullOrWhiteSpace(m_name))
                        m_name = Path.GetFileNameWithoutExtension(filename);

                    writer.WriteElementString("Name", "http://www.squadtool.example/sr/squad_manager", 
                        m_name);
                }

                if (!string.IsNullOrEmpty(m_floorplan))
                {
                    string floorplan = m_floorplan;
                    // The floorplan is stored relative to the scene's directory, else relative to
                    // the blueprint directory (+1 skips the separator), else as given.
                    // loadFromFile resolves in the same order.
                    if (floorplan.StartsWith(dirname))
                        floorplan = floorplan.Substring(dirname.Length);
                    if (floorplan.StartsWith(Options.getDefaultDirectory(
                        Options.DefaultDirectory.BLUEPRINTS)))
                        floorplan = floorplan.Substring(
                            Options.getDefaultDirectory(Options.DefaultDirectory.BLUEPRINTS).Length + 1);
                    writer.WriteStartElement("Floorplan", "http://www.squadtool.example/sr/squad_manager");
                    // Calibration is looked up by the full path, not the shortened one. A value of
                    // 0.0 means none, and the attribute is then omitted.
                    double calib = Options.blueprintGetCalibration(m_floorplan);
                    if (calib != 0.0)
                        writer.WriteAttributeString("Calibration", calib + "");
                    writer.WriteString(floorplan);
                    writer.WriteEndElement();

                    //Write Fog Of War
                    bool lockTaken = false;
                    RLEBitmap fogOfWar = null;
                    object maskLocker = null;
                    // The mask is thresholded while holding the fog of war's own lock. Passing
                    // lockTaken by ref makes Exit run only if Enter actually acquired the lock.
                    try
                    {
                        maskLocker = Form1.getInstance().getMasterLayout().FogOfWar.getMaskLocker();
                        System.Threading.Monitor.Enter(maskLocker, ref lockTaken);
                        fogOfWar = RLEBitmap.fromThreshold(Form1.getInstance().getMasterLayout().FogOfWar.MaskMarker, false);
                    }
                    finally { if (lockTaken) { System.Threading.Monitor.Exit(maskLocker); } }
                    fogOfWar.invert();
                    // The FogOfWar element is written only when Area is below Width * Height.
                    // Otherwise it is omitted, and loading then leaves m_fogRuns null.
                    if (fogOfWar.Area < fogOfWar.Width * fogOfWar.Height)
                    {
                        writer.WriteStartElement("FogOfWar", "http://www.squadtool.example/sr/squad_manager");
                        foreach (RLERun run in fogOfWar.Runs)
                        {
                            writer.WriteStartElement("Run",
                                "http://www.squadtool.example/sr/squad_manager");
                            writer.WriteAttributeString("row", run.row.ToString());
                            writer.WriteAttributeString("col", run.startingCell.ToString());
                            // Runs store inclusive ends. Cells 3 to 7 give length 5.
                            writer.WriteAttributeString("length",
                                (run.endingCell - run.startingCell + 1).ToString());
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                }

                //Write character references
                string subDir;
                // subDir is a file-name prefix, not a directory. It yields "autosave - Bob.xml" or
                // "<scene name> - Bob.xml" in the characters directory.
                if (isAutosave)
                    subDir = "autosave";
                else
                    subDir = secureFilename(m_name);
                foreach (ActorManager am in m_actors)
                {
                    if (am.needsToBeSaved())
                    {
                        bool hasNoFilename = string.IsNullOrWhiteSpace(am.FilenameFull);
                        // A temp file left by an earlier autosave is deleted so the actor gets a
                        // fresh file with the current prefix. Only files whose name starts with
                        // "autosave - " are removed here.
                        if (!string.IsNullOrWhiteSpace(am.TempFilename) &&
                            am.TempFilename.Substring(am.TempFilename.LastIndexOf(Path.DirectorySeparatorChar) + 1).StartsWith("autosave - "))
                        {
                            // first we delete the old file that's no longer associated with the actor
                            File.Delete(am.TempFilename);
                            am.TempFilename = null;
                        }

                        // An actor with no file of its own gets a new unique one. If "Raid -
                        // Bob.xml" exists, "Raid - Bob (2).xml" is tried, then " (3)", and so on.
                        if (hasNoFilename && string.IsNullOrWhiteSpace(am.TempFilename))
                        {
                            string prepend = "";
                            int num = 2;
                            string file;
                            string safeName = secureFilename(am.A.Name);
                            string charDir = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS);
                            do
                            {
                                file = charDir +
                                    Path.DirectorySeparatorChar + subDir + " - " + safeName + prepend + ".xml";
                                prepend = " (" + (num++) + ")";
                            }
                            while (File.Exists(file));
                            am.TempFilename = file;
                            am.exportActorToFile(file);
                        }
                        else if (!isAutosave)
                        {
                            if (!hasNoFilename)
                            {
                                am.exportActorToFile(am.FilenameFull);
                            }
                            else
                            {
                                am.exportActorToFile(am.TempFilename);
                            }
                        }

                        writer.WriteStartElement("Character",
                            "http://www.squadtool.example/sr/squad_manager");
                        writer.WriteAttributeString("isNPC",
                            am.NPC.ToString().ToLower());
                        // The character's path is shortened the same way as the floorplan:
                        // relative to the scene directory, else to the characters directory.
                        string ownFilename = am.FilenameFull;
                        if (string.IsNullOrWhiteSpace(ownFilename))
                            ownFilename = am.TempFilename;
                        if (ownFilename.StartsWith(dirname))
                            ownFilename = ownFilename.Substring(dirname.Length);
                        if (ownFilename.StartsWith(Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS)))
                            ownFilename = ownFilename.Substring(Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS).Length + 1);
                        writer.WriteElementString("Filename",
                            "http://www.squadtool.example/sr/squad_manager",
                            ownFilename);
                        if (am.hasMarker)
                        {
                            Marker marker = am.getMarker();
                            writeMarkerToXml("http://www.squadtool.example/sr/squad_manager",
                                writer, marker);
                        }
                        if (am.isCharManager() != null)
                        {
                            Character c = am.isCharManager().C;
                            // Damage elements are written only when there is some damage. When
                            // they are absent, loading keeps the values from the character file.
                            if (c.getDamageRatio() > 0f)
                            {
                                writer.WriteElementString("StunDamage",
                                    "http://www.squadtool.example/sr/squad_manager",
                                    c.getCurrentDamage(true) + "");
                                writer.WriteElementString("PhysicalDamage",
                                    "http://www.squadtool.example/sr/squad_manager",
                                    c.getCurrentDamage(false) + "");
                                writer.WriteElementString("OverflowDamage",
                                    "http://www.squadtool.example/sr/squad_manager",
                                    c.getCurrentOverflow() + "");
                            }
                        }
                        writer.WriteEndElement();
                    }
                }

                //Write all orphan markers
                foreach (Marker m in m_markers)
                    if (m.Data == null && !(m is ImageMarker))
                        writeMarkerToXml("http://www.squadtool.example/sr/squad_manager", writer, m);

                //Write all external action commands
                foreach (string act in m_actions)
                {
                    writer.WriteStartElement("ExternalAction",
                        "http://www.squadtool.example/sr/squad_manager");
                    writer.WriteString(act);
                    writer.WriteEndElement();
                }

                // Write notes
                if (!string.IsNullOrEmpty(m_notes))
                {
                    writer.WriteElementString("Notes", "http://www.squadtool.example/sr/squad_manager", m_notes);
                }

                writer.WriteEndDocument();
                writer.Close();

                // Only a normal save marks the scene saved, records its filename and removes the
                // autosave file. An autosave leaves Saved and SavedFilename unchanged.
                if (!isAutosave)
                {
                    Saved = true;
                    m_myFilename = filename;

                    //Kill the autosave
                    File.Delete(getAutosaveFilename());
                }
            }
            catch (Exception e)
            {
                // Errors are shown to the user, not rethrown. Saved then stays as it was.
                MessageBox.Show(Messages.ErrorWhileSavingTheScene + e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Child order Point, Name, Style, Color, Size must match parseMarker, which reads the
        /// children one after another.
        /// </summary>
        private static void writeMarkerToXml(string myNamespace, XmlTextWriter writer, Marker marker)
        {
            writer.WriteStartElement("Marker", myNamespace);
            //Neither save the marker's data field nor the name when it's bound to a char (see above)
            writer.WriteStartElement("Point", myNamespace);
            writer.WriteAttributeString("x", marker.Coord.X + "");
            writer.WriteAttributeString("y", marker.Coord.Y + "");
            writer.WriteEndElement();
            // The name is written only for markers not bound to data.
            if (marker.Data == null && marker.Name != null)
                writer.WriteElementString("Name", myNamespace, marker.Name);
            writer.WriteElementString("Style", myNamespace, Enum.GetName(typeof(Marker.Style),
                marker.MarkerStyle));
            writer.WriteStartElement("Color", myNamespace);
            writer.WriteAttributeString("r", marker.Col.R + "");
            writer.WriteAttributeString("g", marker.Col.G + "");
            writer.WriteAttributeString("b", marker.Col.B + "");
            writer.WriteEndElement();
            writer.WriteElementString("Size", myNamespace, marker.Size + "");
            writer.WriteEndElement();
        }
        /// <summary>
        /// This is a special savemethod that prepares the scene for autosaving. It will invoke the
        /// normal save methods of the elements it contains (such as the characters), but it will
        /// use their co-called m_tempFilename to do that. Also, the autosave file will be located
        /// elsewhere.
        /// </summary>
        public void autoSave()
        {
            saveToFile(getAutosaveFilename());
        }

        /// <summary>
        /// This is a static filename helper function. For the purpose, see autoSave().
        /// </summary>
        public static string getAutosaveFilename()
        {
            // This is one fixed file in the user's application data folder, so each autosave
            // overwrites the previous one.
            string defDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string autoName = "autosave.srscene";
            string file = defDir + Path.DirectorySeparatorChar + autoName;
            return file;
        }

        /// <summary> Do this if something in the scene changed. This
        /// resets the Saved-flag to false thus causing user interface
        /// alerts. </summary>
        public void touch() { Saved = false; }

        private Squad_Manager.UI.SceneNotes m_notesEditor;

        /// <summary>
        /// Shows the editor window for scene notes. If this window is already open, it will be focused.
        /// </summary>
        public void showNotesEditor()
        {
            // Only one editor window exists at a time. notesEditorClosed clears the field again.
            if (m_notesEditor == null)
            {
                m_notesEditor = new Squad_Manager.UI.SceneNotes(m_name, m_notes);
                m_notesEditor.FormClosed += new FormClosedEventHandler(notesEditorClosed);
                m_notesEditor.Show();
            }
            else
            {
                m_notesEditor.Focus();
            }
        }

        /// <summary>
        /// Hides the notes editor if it is open.
        /// </summary>
        public void hideNotesEditor()
        {
            // Closing raises FormClosed, which copies the values back and autosaves.
            if (m_notesEditor != null) m_notesEditor.Close();
        }

        /// <summary>
        /// Shows the action editor window where you can attach external action commands to this scene.
        /// </summary>
        public void showActionEditor()
        {
            List<string> newActions = null;
            using (Squad_Manager.UI.SceneActions actionEditor = new Squad_Manager.UI.SceneActions(m_actions))
            {
                actionEditor.ShowDialog();
                newActions = actionEditor.getActions();
            }
            // Lists are compared element by element in order, so a mere reordering counts as a
            // change. Only a change replaces the list, touches and autosaves.
            bool foundChanges = false;
            if (newActions.Count != m_actions.Count)
            {
                foundChanges = true;
            }
            else
            {
                for (int i = 0; i < newActions.Count; i++)
                {
                    if (newActions[i] != m_actions[i])
                    {
                        foundChanges = true;
                        break;
                    }
                }
            }
            if (foundChanges)
            {
                m_actions = newActions;

                touch();
                autoSave();
            }
        }

        #region Actor access
        /// <summary> Adds an actor to this scene. </summary>
        /// <param name="am">The ActorManager that is to be added.</param>
        public void actorAdd(ActorManager am)
        {
            // Adding the same instance twice has no effect. The OnChange subscription makes any
            // edit to the actor mark the scene unsaved.
            if(!m_actors.Contains(am))
            {
                m_actors.Add(am);
                am.A.OnChange += new ActorWasChangedEventHandler(actorChanged);
                touch();
            }
        }

        private void actorChanged(ActorManager sender)
        {
            touch();
        }

        /// <summary> Removes an actor. The data structure to remember the actor is
        /// destroyed, but the actor is not destroyed if its temporary or permanent
        /// file still exist - so that undo works. </summary>
        /// <param name="am">The ActorManager that is to be removed. If this
        /// instance wasn't added, this has no effect.</param>
        public void actorRemove(ActorManager am)
        {
            if (m_actors.Contains(am))
            {
                m_actors.Remove(am);
                // The temp file is deleted only for an actor with no permanent file whose temp
                // name starts with "autosave - ". Temp files named after the scene are kept.
                if (!string.IsNullOrWhiteSpace(am.TempFilename) && string.IsNullOrWhiteSpace(am.FilenameFull) &&
                    am.TempFilename.Substring(am.TempFilename.LastIndexOf(Path.DirectorySeparatorChar) + 1).StartsWith("autosave - "))
                {
                    File.Delete(am.TempFilename);
                }
                touch();
            }
        }

        /// <summary> Returns all actors that were added to this scene. </summary>
        public List<ActorManager> actorGetAll() { return m_actors; }
        #endregion

        #region External action access
        /// <summary> Adds an external action to this scene. Actually it's
        /// just an command string to be given to Windows. </summary>
        /// <param name="command">This is a string containing the relative or
        /// absolute path of the file to be opened with its usual program.</param>
        public void externalActionAdd(string command)
        {
            m_actions.Add(command);
            touch();
        }

        /// <summary> When a scene is loaded, this function should always be called.
        /// It will execute all external action events that are attached to the scene. </summary>
        public void externalActionExecute()
        {
            foreach(string s in m_actions)
            {
                try
                {
                    // Each command is started through its usual program. A failing one is ignored,
                    // so the remaining actions still run.
                    System.Diagnostics.Process.Start(s);
                }
                catch {} //no matter why it worked or not - we don't care
            }
        }

        /// <summary> Counts the attached external actions. </summary>
        /// <returns>Number of attached external actions.</returns>
        public int externalActionCount() { return m_actions.Count; }

        /// <summary> Removes an external action. The index must be between
        /// 0 (incl) and externalActionCount() (excl). </summary>
        /// <param name="index">Perform removal at this position.</param>
        public void externalActionRemove(int index)
        {
            m_actions.RemoveAt(index);
            touch();
        }

        /// <summary> Returns a ccommand for a tool attached. </summary>
        /// <param name="index">Get the command/path of this index. It must be between
        /// 0 (incl) and externalActionCount() (excl).</param>
        /// <returns></returns>
        public string externalActionGetCommand(int index) { return m_actions[index]; }
        #endregion

        #region Marker access
        /// <summary> Markers that are to appear onto the blueprint. They
        /// are saved here and managed by Scene. </summary>
        public List<Marker> Markers
        {
            get { return m_markers; }
            // The setter replaces the list instance. setMarkers instead refills the existing list,
            // and neither of them calls touch().
            set { m_markers = value; }
        }

        public void setMarkers(Marker[] markers)
        {
            m_markers.Clear();
            m_markers.AddRange(markers);
        }

        private void notesEditorClosed(object sender, FormClosedEventArgs e)
        {
            // The property setters call touch() only if something changed. The autosave always
            // runs. The field is cleared last so the next show creates a new window.
            Name = m_notesEditor.SceneName;
            Notes = m_notesEditor.Notes;
            autoSave();
            m_notesEditor = null;
        }

        #endregion

        /// <summary> Init function, just called by ctors. </summary>
        private void init()
        {
            // Name, floorplan and notes start as empty strings, not null. m_saved starts true, so
            // a new scene counts as unchanged.
            m_name = "";
            m_floorplan = "";
            m_notes = "";
            m_myFilename = null;
            m_actors = new List<ActorManager>();
            m_actions = new List<string>();
            m_markers = new List<Marker>();
            m_saved = true;
            m_notesEditor = null;
        }

        /// <summary> The hidden parts of the fog of war as read from the file (null if the file holds none). </summary>
        private List<Rectangle> m_fogRuns;

        /// <summary> Hides the parts of the loaded floorplan's fog of war that were hidden when the scene was saved. </summary>
        public void restoreFogOfWar(Selection fogOfWar)
        {
            // Nothing happens if the file held no fog element. The mask has the current marker's
            // size and starts white, with each stored run filled black.
            if (m_fogRuns == null || fogOfWar == null)
                return;
            using (Bitmap mask = new Bitmap(fogOfWar.MaskMarker.Width, fogOfWar.MaskMarker.Height))
            {
                using (Graphics g = Graphics.FromImage(mask))
                {
                    g.Clear(Color.White);
                    foreach (Rectangle r in m_fogRuns)
                        g.FillRectangle(Brushes.Black, r);
                }
                fogOfWar.setMask(mask);
            }
        }

        private string m_errors = "";
        public string LastErrors { get { return m_errors; } }

        /// <summary>
        /// Reads all settings and data for this scene from the stream.
        /// If some actors are missing or corrupt, they're ignored and reported in LastErrors.
        /// </summary>
        /// <param name="stream">The stream to load (e.g. a FileStream).</param>
        private void loadFromFile(Stream stream)
        {
            m_errors = "";
            try
            {
                // This relies on m_myFilename already being set by the constructor.
                string dirname = Path.GetDirectoryName(m_myFilename) + Path.DirectorySeparatorChar;
                XmlDocument doc = new XmlDocument();
                // Without a resolver, no external DTDs or entities are fetched while loading.
                doc.XmlResolver = null;

                //Read scene and validate it
                doc.Load(stream);
                // The schema is read from the program's root directory. Validate(null) throws
                // XmlSchemaValidationException on the first error, which the first catch below
                // handles.
                doc.Schemas.Add(null, Squad_Manager.UI.Form1.getRootDir() + "SquadManagerSchema.xsd");
                doc.Validate(null);

                //Now see if the element "Scene" exists
                XmlNodeList list = doc.GetElementsByTagName("SRSquadManager");
                XmlNode scene = null;
                // Only the first SRSquadManager element and its first Scene child are used. If
                // there is none, list[0] throws and the general catch reports it.
                foreach (XmlNode whatIf in list[0].ChildNodes)
                    if (whatIf.Name == "Scene")
                    {
                        scene = whatIf;
                        break;
                    }
                if (scene == null)
                    throw new Exception(Squad_Manager.UI.Messages.NoSceneDataFoundInFile);

                foreach (XmlNode sub in scene.ChildNodes)
                {
                    if (sub.Name == "Name")
                    {
                        m_name = sub.InnerText;
                    }
                    else if (sub.Name == "Floorplan")
                    {
                        m_floorplan = sub.InnerText;

                        // A relative path is tried against the scene's directory first, then
                        // against the blueprint directory. Rooted paths are kept as they are.
                        if (!Path.IsPathRooted(m_floorplan) && File.Exists(dirname + m_floorplan))
                            m_floorplan = dirname + m_floorplan;
                        if (!Path.IsPathRooted(m_floorplan) && File.Exists(Options.getDefaultDirectory(Options.DefaultDirectory.BLUEPRINTS) + Path.DirectorySeparatorChar + m_floorplan))
                            m_floorplan = Options.getDefaultDirectory(Options.DefaultDirectory.BLUEPRINTS) + Path.DirectorySeparatorChar + m_floorplan;

                        if (!File.Exists(m_floorplan))
                        {
                            string msg = string.Format(Squad_Manager.UI.Messages.TheFileCantBeFoundAnymore, m_floorplan);
                            m_errors += (msg + "\n");
                            Squad_Manager.UI.Form1.statusReport(msg);
                            // A missing floorplan keeps only its file name and is added to
                            // LastErrors. Loading goes on.
                            m_floorplan = System.IO.Path.GetFileName(m_floorplan); //Remove the path for Notepad-Edit
                        }
                    }
                    else if (sub.Name == "FogOfWar")
                    {
                        // Each run becomes a rectangle one pixel high. Row 4, col 10, length 3
                        // covers x 10 to 12 on y 4.
                        m_fogRuns = new List<Rectangle>();
                        foreach (XmlNode run in sub.ChildNodes)
                            if (run.Name == "Run")
                                m_fogRuns.Add(new Rectangle(Convert.ToInt32(run.Attributes["col"].Value),
                                    Convert.ToInt32(run.Attributes["row"].Value), Convert.ToInt32(run.Attributes["length"].Value), 1));
                    }
                    else if (sub.Name == "Character")
                    {
                        // Filename must be the first child. After it come an optional Marker, then
                        // StunDamage, PhysicalDamage and OverflowDamage in the order saveToFile
                        // writes them. An element out of this order stops the reading of the rest.
                        XmlNode sub2 = sub.FirstChild;
                        string filename = sub2.InnerText;

                        if (!Path.IsPathRooted(filename) && File.Exists(dirname + filename))
                            filename = dirname + filename;
                        if (!Path.IsPathRooted(filename) && File.Exists(Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS) + Path.DirectorySeparatorChar + filename))
                            filename = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS) + Path.DirectorySeparatorChar + filename;

                        bool isNPC = Options.characterIsNPC(filename);

                        // The attribute, when present, overrides the default from Options.
                        if (sub.Attributes["isNPC"] != null)
                            isNPC = sub.Attributes["isNPC"].Value.ToLower() == "true";
                        else if (sub.Attributes["isNSC"] != null) //due to German
                            isNPC = sub.Attributes["isNSC"].Value.ToLower() == "true";
                        
                        CharManager cm = new CharManager(filename, isNPC, true);
                        // A character that cannot be read is reported in LastErrors and skipped.
                        // The rest of the scene still loads.
                        if (cm.C != null)
                        {
                            cm.FilenameFull = filename;
                            m_actors.Add(cm);
                            cm.A.OnChange += new ActorWasChangedEventHandler(actorChanged);
                            sub2 = sub2.NextSibling;
                            if (sub2 != null && sub2.Name == "Marker")
                            {
                                Marker m = parseMarker(sub2);
                                cm.setMarker(m);
                                sub2 = sub2.NextSibling;
                            }
                            // Values start from the character file, so absent elements keep them.
                            // setDamage takes physical damage before stun damage.
                            int sd = cm.C.getCurrentDamage(true);
                            int pd = cm.C.getCurrentDamage(false);
                            int od = cm.C.getCurrentOverflow();
                            if (sub2 != null && sub2.Name == "StunDamage")
                            {
                                sd = Convert.ToInt32(sub2.InnerText);
                                sub2 = sub2.NextSibling;
                            }
                            if (sub2 != null && sub2.Name == "PhysicalDamage")
                            {
                                pd = Convert.ToInt32(sub2.InnerText);
                                sub2 = sub2.NextSibling;
                            }
                            if (sub2 != null && sub2.Name == "OverflowDamage")
                            {
                                od = Convert.ToInt32(sub2.InnerText);
                                sub2 = sub2.NextSibling;
                            }
                            cm.C.setDamage(pd, sd, od);
                        }
                        else
                        {
                            string msg = string.Format(Squad_Manager.UI.Messages.CharacterFileNotFoundOrCorrupted_0_, filename);
                            m_errors += (msg + "\n");
                            Squad_Manager.UI.Form1.statusReport(msg);
                        }
                    }
                    else if (sub.Name == "Marker")
                    {
                        Marker m = parseMarker(sub);
                        m_markers.Add(m);
                    }
                    else if (sub.Name == "ExternalAction")
                        externalActionAdd(sub.InnerText);
                    else if (sub.Name == "Notes")
                        m_notes = sub.InnerText;
                }

                // This field is set directly, so no OnSavedChanged event fires during loading.
                m_saved = true;
            }
            catch (System.Xml.Schema.XmlSchemaValidationException e)
            {
                // After a failed load SavedFilename is null. Data read before the failure stays in
                // the scene.
                m_myFilename = null;
                MessageBox.Show(Squad_Manager.UI.Messages.AnErrorOccuredWhileCheckingTheScene + e.Message +
                    Squad_Manager.UI.Messages.ThisUsuallyIndicatesAnOutdatedFile,
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                m_myFilename = null;
                MessageBox.Show(Squad_Manager.UI.Messages.AGeneralErrorOccuredWhileLoadingTheScene + e.Message,
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static Marker parseMarker(XmlNode sub)
        {
            XmlNode ss = sub.FirstChild;
            int sx = Convert.ToInt32(ss.Attributes["x"].Value);
            int sy = Convert.ToInt32(ss.Attributes["y"].Value);
            Point sm = new Point(sx, sy);
            ss = ss.NextSibling;
            string sname = null;
            if (ss != null && ss.Name == "Name")
            {
                sname = ss.InnerText;
                ss = ss.NextSibling;
            }
            // Defaults when an element is absent: style value 0, an automatic colour and size 10.
            Marker.Style st = 0;
            if (ss != null && ss.Name == "Style")
            {
                // Enum.Parse is case-sensitive and throws on an unknown name, which fails the
                // whole load through loadFromFile's catch.
                st = (Marker.Style)Enum.Parse(typeof(Marker.Style), ss.InnerText);
                ss = ss.NextSibling;
            }
            Color sc = Color.Red;
            if (ss != null && ss.Name == "Color")
            {
                int r = Convert.ToInt32(ss.Attributes["r"].Value);
                int g = Convert.ToInt32(ss.Attributes["g"].Value);
                int b = Convert.ToInt32(ss.Attributes["b"].Value);
                sc = Color.FromArgb(r, g, b);
                ss = ss.NextSibling;
            }
            else
            {
                sc = Marker.getAutoColor();
            }
            int ssz = 10;
            if (ss != null && ss.Name == "Size")
            {
                ssz = Convert.ToInt32(ss.InnerText);
            }
            return new Marker(st, sc, ssz) { Coord = sm, Name = sname };
        }

    }
}
