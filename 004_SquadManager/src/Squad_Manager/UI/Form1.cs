/*
 * Main window that ties together the actor list, the map viewer with its markers and fog of war,
 * the current Scene, a presentation server and the plug-ins. The constructor stores the form in a
 * static field, which getInstance and statusReport read from other code. addActor creates a
 * CharacterBox for an actor and registers the actor with the scene, the plug-ins and the map, and
 * removeActor reverses those steps. Marker and fog edits on the viewer are copied into the scene
 * and mark it touched, and changes to the scene's saved state rewrite the window title. Plug-ins
 * are created only in Load, which then passes them the actors added before it, and an application
 * message filter turns a key press into showing or hiding the shutter labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ImageViewer;
using PluginManager;
using SquadManagerPluginInterfaces;
using Squad_Manager.Actors;
using Squad_Manager.General;

namespace Squad_Manager.UI
{
    /// <summary>
    /// The main window: the actors as CharacterBoxes, the master map, the scene, the presentation server.
    /// </summary>
    public partial class Form1 : Form, IMessageFilter
    {
        /// <summary>
        /// Set by the most recent Form1 constructor; getInstance returns it and statusReport does
        /// nothing while it is null or disposed.
        /// </summary>
        private static Form1 s_instance;
        /// <summary>
        /// Read once, when the type is initialized, from the thread that first touches Form1; later
        /// changes to the thread's UI culture are not reflected.
        /// </summary>
        private static CultureInfo s_uiCulture = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// Only the key code in WParam is compared, and modifier keys are never checked, so Shift+B
        /// or Ctrl+B toggle the shutters as well.
        /// </summary>
        private const Keys ShutterHotkey = Keys.B;

        /// <summary>
        /// Holds each actor at most once, because addActor checks Contains; list order is insertion
        /// order, and the on-screen order comes from sortBoxes.
        /// </summary>
        private readonly List<ActorManager> m_actors = new List<ActorManager>();
        /// <summary>
        /// Disposed labels stay in this list until the next toggleShutters prunes them.
        /// </summary>
        private readonly List<Label> m_shutters = new List<Label>();
        /// <summary>
        /// Set by clicking a box and cleared when that actor is removed; the save menu acts on it.
        /// </summary>
        private ActorManager m_selected;
        private Scene m_scene;
        private PresentationServer m_presentation;
        private DiceTests m_dice;
        private PluginHost m_plugins;
        /// <summary>
        /// While true, PreFilterMessage passes every key through, so the hotkey does nothing.
        /// </summary>
        private bool m_textInputBlocked;
        /// <summary>
        /// Current shutter state; it is also applied to labels registered later.
        /// </summary>
        private bool m_shutterDown;

        /// <summary>
        /// Set only by the constructor, from the command-line arguments.
        /// </summary>
        public static bool isDebugEnabled { get; private set; }
        public static Color Highlight { get { return Color.FromArgb(0, 64, 0); } }

        /// <summary>
        /// Delegates with no arguments, so debug stays off.
        /// </summary>
        public Form1() : this(new string[0]) { }

        public Form1(string[] args)
        {
            // Assigned before anything else, so getInstance already returns this form during the
            // rest of construction.
            s_instance = this;
            // Lower-cases each argument and strips leading '-' and '/', so "debug", "-Debug",
            // "--DEBUG" and "/debug" all match; trailing characters are not stripped.
            foreach (string a in args)
                if (a.ToLowerInvariant().TrimStart('-', '/') == "debug")
                    isDebugEnabled = true;
            InitializeComponent();

            // Adds one menu item per DecorationLevel value; its Tag holds the enum value that
            // menuDecorationLevel_Click reads back.
            foreach (DecorationLevel level in Enum.GetValues(typeof(DecorationLevel)))
            {
                ToolStripMenuItem item = new ToolStripMenuItem(level.ToString());
                item.Tag = level;
                item.Click += menuDecorationLevel_Click;
                menuDecoration.DropDownItems.Add(item);
            }

            // These handlers keep the scene's marker list and its touched state in step with edits
            // on the map.
            imageViewer.OnMarkerAdded += imageViewer_OnMarkerAdded;
            imageViewer.OnMarkerDeleted += imageViewer_OnMarkerDeleted;
            imageViewer.OnMarkerMoved += imageViewer_OnMarkerMoved;
            imageViewer.OnAllMarkersCleared += imageViewer_OnAllMarkersCleared;
            imageViewer.OnCalibrated += imageViewer_OnCalibrated;
            Options.OnScaleMarkersChanged += Options_OnScaleMarkersChanged;

            m_presentation = new PresentationServer();
            // This event may fire off the UI thread; presentation_OnActorReceived marshals itself
            // onto it.
            m_presentation.OnActorReceived += presentation_OnActorReceived;

            // Must run before any actor or marker handler, since addActor and the viewer handlers
            // dereference m_scene.
            setScene(new Scene());
            // From here on, PreFilterMessage sees the messages of this thread's message loop, for
            // every window on it; Form1_FormClosing removes the filter.
            Application.AddMessageFilter(this);
            // m_plugins is still null during construction, so addActor skips plug-ins until
            // Form1_Load creates them and catches up.
            Load += Form1_Load;
        }

        #region contract for the rest of the program
        public static Form1 getInstance() { return s_instance; }

        /// <summary> The program's folder, ending with a directory separator. </summary>
        public static string getRootDir()
        {
            // For example "C:\app" becomes "C:\app\"; a path that already ends with the separator
            // is returned unchanged.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            if (!dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                dir += Path.DirectorySeparatorChar;
            return dir;
        }

        public static CultureInfo getUICulture() { return s_uiCulture; }

        /// <summary>
        /// Callable from any thread: off the UI thread it posts itself through BeginInvoke and
        /// returns at once, so the label changes later.
        /// </summary>
        public static void statusReport(string message)
        {
            Form1 f = s_instance;
            if (f == null || f.IsDisposed)
                return;
            if (f.InvokeRequired)
            {
                f.BeginInvoke(new Action<string>(statusReport), message);
                return;
            }
            f.statusLabel.Text = message;
        }

        public void blockTextInput(bool block) { m_textInputBlocked = block; }

        /// <summary>
        /// The label takes the current shutter state at once; no duplicate check is made.
        /// </summary>
        public void registerShutter(Label shutter)
        {
            m_shutters.Add(shutter);
            shutter.Visible = m_shutterDown;
            if (m_shutterDown)
                shutter.BringToFront();
        }

        public ImageViewerControl getMasterLayout() { return imageViewer; }

        /// <summary>
        /// Returns a copy, so callers can call removeActor while looping over the result, as
        /// clearScene and the combat menus do.
        /// </summary>
        public List<ActorManager> getAllActors() { return new List<ActorManager>(m_actors); }

        public ActorManager getSelectedActor() { return m_selected; }

        /// <summary>
        /// Ignores null, an actor without A, and an actor that is already listed; otherwise it
        /// wires the actor into the list, a new box, initiative sorting, the scene, the plug-ins if
        /// they are loaded yet, and the map.
        /// </summary>
        public void addActor(ActorManager actor)
        {
            if (actor == null || actor.A == null || m_actors.Contains(actor))
                return;
            m_actors.Add(actor);
            CharacterBox box = new CharacterBox();
            box.setActor(actor);
            box.BoxClicked += box_BoxClicked;
            // A new box takes the current option; menuOptions_Click updates boxes that already
            // exist.
            box.switchToAlternativeView(Options.DisplayAlternativeInfoOnCharBox);
            actor.A.OnInitiativeChange += actor_OnInitiativeChange;
            flowActors.Controls.Add(box);
            m_scene.actorAdd(actor);
            if (m_plugins != null)
                m_plugins.addActor(actor);
            actor.showMarker();
            // Runs last, so the new box is placed among the others by the current ordering.
            sortBoxes();
        }

        /// <summary>
        /// Does nothing for an actor that is not listed, then reverses addActor; removeActor finds
        /// the box through actor.Box.
        /// </summary>
        public void removeActor(ActorManager actor)
        {
            if (!m_actors.Contains(actor))
                return;
            m_actors.Remove(actor);
            // Unsubscribed first, so the removed actor no longer triggers sorting.
            actor.A.OnInitiativeChange -= actor_OnInitiativeChange;
            actor.closeAll();
            actor.actorWasRemoved();
            if (actor.Box != null)
            {
                flowActors.Controls.Remove(actor.Box);
                actor.Box.Dispose();
                actor.Box = null;
            }
            // Cleared so the save menu cannot act on a removed actor.
            if (m_selected == actor)
                m_selected = null;
            m_scene.actorRemove(actor);
            if (m_plugins != null)
                m_plugins.removeActor(actor);
        }

        /// <summary>
        /// Keeps at most one dice window: it reuses an open one, and FormClosed clears the field so
        /// the next call creates a fresh window.
        /// </summary>
        public DiceTests openDiceTestWindow()
        {
            if (m_dice == null || m_dice.IsDisposed)
            {
                m_dice = new DiceTests();
                m_dice.FormClosed += delegate { m_dice = null; };
            }
            m_dice.Show();
            m_dice.BringToFront();
            return m_dice;
        }

        /// <summary>
        /// Never creates a window; returns null when none is open.
        /// </summary>
        public DiceTests getOpenedDiceTestWindow()
        {
            return (m_dice == null || m_dice.IsDisposed) ? null : m_dice;
        }
        #endregion

        #region actors
        /// <summary>
        /// The new initiative values are ignored here; the whole list is re-sorted by
        /// CharacterBox's own comparison.
        /// </summary>
        private void actor_OnInitiativeChange(ActorManager sender, int ini, int passes) { sortBoxes(); }

        /// <summary> Orders the boxes by their own order: the one to act next on top. </summary>
        private void sortBoxes()
        {
            // Initiative events may come from other threads, so the sort re-posts itself onto the
            // UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(sortBoxes));
                return;
            }
            List<CharacterBox> boxes = new List<CharacterBox>();
            foreach (Control c in flowActors.Controls)
                if (c is CharacterBox)
                    boxes.Add((CharacterBox)c);
            // stable insertion sort, the greater box first
            for (int i = 1; i < boxes.Count; i++)
            {
                CharacterBox b = boxes[i];
                int j = i - 1;
                // A box moves left while it is greater than its neighbour, which gives descending
                // order, and equal boxes keep their previous order. Example with keys [3,5,5',1]:
                // i=1 gives [5,3,5',1]; at i=2, 5' passes 3 but not 5, giving [5,5',3,1].
                while (j >= 0 && b > boxes[j])
                {
                    boxes[j + 1] = boxes[j];
                    j--;
                }
                boxes[j + 1] = b;
            }
            // Child index 0 is laid out first in the flow panel, so the greatest box ends up on
            // top, ahead of any other controls.
            for (int i = 0; i < boxes.Count; i++)
                flowActors.Controls.SetChildIndex(boxes[i], i);
        }

        /// <summary>
        /// Exactly the clicked actor gets true. CharManager actors are told through Selected, and
        /// the others through their box directly; actors without a box are skipped.
        /// </summary>
        private void box_BoxClicked(object sender, MouseEventArgs e)
        {
            CharacterBox clicked = (CharacterBox)sender;
            m_selected = clicked.getActor();
            foreach (ActorManager am in m_actors)
            {
                if (am.Box == null)
                    continue;
                CharManager cm = am.isCharManager();
                if (cm != null)
                    cm.Selected(am == m_selected);
                else
                    am.Box.setSelectionState(am == m_selected);
            }
        }

        private void menuNewCharacter_Click(object sender, EventArgs e)
        {
            // The new character has no filename, so a first save takes the exportActor path.
            CharManager cm = new CharManager(new Character(Messages.NewCharacter, Character.Race.NORM));
            addActor(cm);
        }

        private void menuOpenCharacter_Click(object sender, EventArgs e)
        {
            string filename = null;
            bool wasChummerImport = false;
            // importCharacter returns the chosen path and the import flag through the ref
            // parameters, and null when nothing was loaded.
            Character c = CharManager.importCharacter(ref filename, ref wasChummerImport);
            if (c == null)
                return;
            CharManager cm = new CharManager(c, Options.characterIsNPC(filename), wasChummerImport);
            // When the import flag is set, the actor gets no filename and no list entry, so a
            // later save does not write back to the imported file.
            if (!wasChummerImport)
            {
                cm.FilenameFull = filename;
                Options.characterAddToMRU(filename, cm.NPC);
            }
            addActor(cm);
        }

        private void menuCharacterMRU_DropDownOpening(object sender, EventArgs e)
        {
            // Rebuilt each time the menu opens; when no files are known, a disabled "-" item keeps
            // the submenu from being empty.
            menuCharacterMRU.DropDownItems.Clear();
            foreach (string file in Options.characterGetAllKnownFiles())
            {
                ToolStripMenuItem item = new ToolStripMenuItem(file);
                item.Tag = file;
                item.Click += menuCharacterMRUItem_Click;
                menuCharacterMRU.DropDownItems.Add(item);
            }
            if (menuCharacterMRU.DropDownItems.Count == 0)
                menuCharacterMRU.DropDownItems.Add(new ToolStripMenuItem("-") { Enabled = false });
        }

        private void menuCharacterMRUItem_Click(object sender, EventArgs e)
        {
            string file = (string)((ToolStripItem)sender).Tag;
            // A missing file is reported and dropped from the list instead of being loaded.
            if (!File.Exists(file))
            {
                MessageBox.Show(this, string.Format(Messages.TheFileCantBeFoundAnymore, file), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Options.characterRemoveFromMRU(file);
                return;
            }
            CharManager cm = new CharManager(file, Options.characterIsNPC(file));
            // The actor is added only if the character loaded, that is, when C is non-null.
            if (cm.C != null)
                addActor(cm);
        }

        private void menuSaveCharacter_Click(object sender, EventArgs e)
        {
            ActorManager am = m_selected;
            if (am == null)
                return;
            // Without a filename, exportActor chooses the target; with one, the existing file is
            // overwritten.
            if (string.IsNullOrEmpty(am.FilenameFull))
                am.exportActor();
            else
                am.exportActorToFile(am.FilenameFull);
            // Checked again after saving: if FilenameFull is set by then, the file is recorded in
            // the list.
            if (!string.IsNullOrEmpty(am.FilenameFull))
                Options.characterAddToMRU(am.FilenameFull, am.NPC);
        }

        private void menuNpcWizard_Click(object sender, EventArgs e)
        {
            using (NewActorWizard wizard = new NewActorWizard())
            {
                wizard.SkipFirstPage = Options.SkipFirstPageOnNpcGenerator;
                DialogResult res = wizard.ShowDialog(this);
                // Stored even when the wizard is cancelled.
                Options.SkipFirstPageOnNpcGenerator = wizard.SkipFirstPage;
                if (res != DialogResult.OK || wizard.GeneratedCharacters == null)
                    return;
                Random r = new Random();
                foreach (CharManager cm in wizard.GeneratedCharacters)
                {
                    addActor(cm);
                    // Markers are placed only when requested, when a map is loaded and when random
                    // placement is on; otherwise the marker is fetched but not added. Next(Width)
                    // yields 0 to Width-1, so markers stay inside the image.
                    if (wizard.CreateMarkers && imageViewer.Image != null)
                    {
                        Marker m = cm.getMarker();
                        if (wizard.PlaceMarkersRandomly)
                        {
                            m.Coord = new Point(r.Next(imageViewer.Image.Width), r.Next(imageViewer.Image.Height));
                            imageViewer.addMarker(m);
                        }
                    }
                }
                // Cleanup and repaint happen once, after all markers are placed.
                imageViewer.cleanUp();
                imageViewer.Invalidate();
            }
        }
        #endregion

        #region combat
        private void menuNewCombatTurn_Click(object sender, EventArgs e)
        {
            // Every box starts the turn before the single sort that follows.
            foreach (ActorManager am in getAllActors())
                if (am.Box != null)
                    am.Box.startNewCombatTurn();
            sortBoxes();
        }

        private void menuNextPass_Click(object sender, EventArgs e)
        {
            foreach (ActorManager am in getAllActors())
                if (am.Box != null)
                    am.Box.nextTurn();
            sortBoxes();
        }

        private void menuDice_Click(object sender, EventArgs e)
        {
            openDiceTestWindow();
        }
        #endregion

        #region floorplan
        private void menuLoadFloorplan_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = Messages.AllImages + " (PNG, JPEG, Bitmap, GIF, TIF)|*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tif";
                ofd.InitialDirectory = Options.getDefaultDirectory(Options.DefaultDirectory.BLUEPRINTS);
                if (ofd.ShowDialog(this) == DialogResult.OK)
                    loadFloorplan(ofd.FileName);
            }
        }

        public bool loadFloorplan(string filename)
        {
            Bitmap bmp;
            try
            {
                // The image is copied into a new Bitmap and the loaded Image is disposed, so the
                // file is not kept locked by Image.FromFile.
                using (Image img = Image.FromFile(filename))
                    bmp = new Bitmap(img);
            }
            catch (Exception ex)
            {
                statusReport(string.Format(Messages.Error_0_, ex.Message));
                // On failure nothing on the map or in the scene changes.
                return false;
            }
            imageViewer.Image = bmp;
            Selection fog = imageViewer.FogOfWar;
            // Every fog-of-war edit marks the scene as changed.
            fog.OnSelectionRectAdded += delegate { m_scene.touch(); };
            fog.OnSelectionRectRemoved += delegate { m_scene.touch(); };
            fog.OnSelectionEllAdded += delegate { m_scene.touch(); };
            fog.OnSelectionEllRemoved += delegate { m_scene.touch(); };
            fog.OnSelectionPolyAdded += delegate { m_scene.touch(); };
            fog.OnSelectionPolyRemoved += delegate { m_scene.touch(); };
            // Stored calibration is applied only when the blueprint has metadata; otherwise this
            // method does not set it.
            if (Options.blueprintHasMetadata(filename))
                imageViewer.CalibrationData = Options.blueprintGetCalibration(filename);
            m_scene.Floorplan = filename;

            // Puts the new file first, then up to four others, skipping this file. Example:
            // [b,a,c,d,e,f] loading a gives [a,b,c,d,e].
            List<string> mru = new List<string>();
            mru.Add(filename);
            for (int i = 0; i < Options.getNbOfImageMRUs(); i++)
                if (Options.getImageMRU(i) != filename && mru.Count < 5)
                    mru.Add(Options.getImageMRU(i));
            Options.setImageMRU(mru.ToArray());

            // Actor markers and the scene's own markers are put back onto the newly loaded image.
            foreach (ActorManager am in m_actors)
                am.showMarker();
            foreach (Marker m in m_scene.Markers.ToArray())
                imageViewer.addMarker(m);
            imageViewer.cleanUp();
            statusReport(filename);
            return true;
        }

        private void menuFloorplanMRU_DropDownOpening(object sender, EventArgs e)
        {
            menuFloorplanMRU.DropDownItems.Clear();
            for (int i = 0; i < Options.getNbOfImageMRUs(); i++)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(Options.getImageMRU(i));
                item.Tag = Options.getImageMRU(i);
                // The handler reads the path back from the clicked item's Tag.
                item.Click += delegate(object s, EventArgs a) { loadFloorplan((string)((ToolStripItem)s).Tag); };
                menuFloorplanMRU.DropDownItems.Add(item);
            }
            if (menuFloorplanMRU.DropDownItems.Count == 0)
                menuFloorplanMRU.DropDownItems.Add(new ToolStripMenuItem("-") { Enabled = false });
        }

        private void imageViewer_OnCalibrated()
        {
            // Calibration is stored only when the option is on and the scene knows its floorplan
            // path.
            if (Options.SaveMetaInformationForBlueprints && !string.IsNullOrEmpty(m_scene.Floorplan))
                Options.blueprintSetCalibration(m_scene.Floorplan, imageViewer.CalibrationData);
        }

        private void imageViewer_OnMarkerAdded(Marker m)
        {
            // Markers that carry Data, and ImageMarkers, stay out of the scene's list; duplicates
            // are ignored, and the scene is touched only on a real addition.
            if (m.Data == null && !(m is ImageMarker) && !m_scene.Markers.Contains(m))
            {
                m_scene.Markers.Add(m);
                m_scene.touch();
            }
        }

        private void imageViewer_OnMarkerDeleted(Marker m)
        {
            // Remove returns false for markers the scene never held, and then the scene is not
            // touched.
            if (m_scene.Markers.Remove(m))
                m_scene.touch();
        }

        private void imageViewer_OnMarkerMoved(Marker m) { m_scene.touch(); }

        /// <summary>
        /// Empties the list without touching the scene; the marker argument is unused.
        /// </summary>
        private void imageViewer_OnAllMarkersCleared(Marker m)
        {
            m_scene.Markers.Clear();
        }

        private void Options_OnScaleMarkersChanged(object sender, EventArgs e)
        {
            imageViewer.ScaleMarkersWithZoom = Options.ScaleMarkersWithMap;
        }
        #endregion

        #region scenes
        private void setScene(Scene scene)
        {
            m_scene = scene;
            // Each change to the scene's saved state rewrites the window title.
            m_scene.OnSavedChanged += delegate { updateTitle(); };
            updateTitle();
        }

        private void updateTitle()
        {
            // Prefers the scene name, then the saved file's name without extension. Example: no
            // name, "raid.srscene", unsaved gives "Squad Manager - raid *"; no name, no file,
            // saved gives "Squad Manager".
            string name = string.IsNullOrEmpty(m_scene.Name) ? (m_scene.SavedFilename == null ? "" : Path.GetFileNameWithoutExtension(m_scene.SavedFilename)) : m_scene.Name;
            Text = "Squad Manager" + (name.Length > 0 ? " - " + name : "") + (m_scene.Saved ? "" : " *");
        }

        /// <summary>
        /// Empties the window but keeps m_scene; the callers follow it with setScene.
        /// </summary>
        private void clearScene()
        {
            m_scene.hideNotesEditor();
            foreach (ActorManager am in getAllActors())
                removeActor(am);
            imageViewer.clearAllPositionMarkers();
            imageViewer.Image = null;
        }

        private void menuNewScene_Click(object sender, EventArgs e)
        {
            clearScene();
            setScene(new Scene());
        }

        private void menuOpenScene_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Squad Manager Scene|*.srscene|XML|*.xml";
                if (ofd.ShowDialog(this) == DialogResult.OK)
                    openScene(ofd.FileName);
            }
        }

        private void menuOpenAutosave_Click(object sender, EventArgs e)
        {
            if (File.Exists(Scene.getAutosaveFilename()))
                openScene(Scene.getAutosaveFilename());
        }

        public bool openScene(string filename)
        {
            // An empty SavedFilename means the file did not load; the current scene is then left
            // untouched.
            Scene scene = new Scene(filename);
            if (scene.SavedFilename == null)
                return false;
            clearScene();
            setScene(scene);
            // The floorplan loads before the fog is restored, and the fog is restored onto that
            // image.
            if (!string.IsNullOrEmpty(scene.Floorplan) && File.Exists(scene.Floorplan))
                loadFloorplan(scene.Floorplan);
            scene.restoreFogOfWar(imageViewer.FogOfWar);
            // A copy is iterated because addActor hands each actor back to this same scene through
            // actorAdd.
            foreach (ActorManager am in new List<ActorManager>(scene.actorGetAll()))
                addActor(am);
            imageViewer.cleanUp();
            if (scene.LastErrors.Length > 0)
                MessageBox.Show(this, scene.LastErrors, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            scene.externalActionExecute();
            // An opened autosave loses its filename, so Save asks for a new target instead of
            // overwriting the autosave; Saved is forced true because the loading steps touched the
            // scene.
            if (filename == Scene.getAutosaveFilename())
                scene.SavedFilename = null;
            scene.Saved = true;
            updateTitle();
            return true;
        }

        private void menuSaveScene_Click(object sender, EventArgs e)
        {
            // A scene that was never saved goes through the Save As dialog.
            if (m_scene.SavedFilename == null)
                menuSaveSceneAs_Click(sender, e);
            else
                m_scene.saveToFile(m_scene.SavedFilename);
        }

        private void menuSaveSceneAs_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "Squad Manager Scene|*.srscene";
                sfd.DefaultExt = "srscene";
                if (sfd.ShowDialog(this) == DialogResult.OK)
                    m_scene.saveToFile(sfd.FileName);
            }
            // Runs even when the dialog is cancelled.
            updateTitle();
        }

        private void menuSceneNotes_Click(object sender, EventArgs e) { m_scene.showNotesEditor(); }

        private void menuSceneActions_Click(object sender, EventArgs e) { m_scene.showActionEditor(); }
        #endregion

        #region presentation
        private void menuPresentation_DropDownOpening(object sender, EventArgs e)
        {
            bool on = m_presentation.IsListening;
            // The label switches between stopping and starting to match the current listening
            // state.
            menuPresent.Text = on ? "Präsentation &beenden" : "Präsentation &starten";
            menuNetworkStatus.Enabled = on;
            // Commands that send to clients are enabled only while the server is listening.
            menuShowImage.Enabled = menuDecoration.Enabled = menuShowFloorplan.Enabled = on;
            menuPlaySound.Enabled = menuPlaySoundLoop.Enabled = menuStopSound.Enabled = on;
        }

        private void menuPresent_Click(object sender, EventArgs e)
        {
            // Toggles listening; the port is reported only when listening starts.
            m_presentation.IsListening = !m_presentation.IsListening;
            if (m_presentation.IsListening)
                statusReport("Präsentation auf Port " + m_presentation.Port);
        }

        private void menuNetworkStatus_Click(object sender, EventArgs e) { m_presentation.showStatusWindow(); }

        private void menuShowImage_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = Messages.AllImages + " (PNG, JPEG, Bitmap, GIF, TIF)|*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tif";
                if (ofd.ShowDialog(this) == DialogResult.OK)
                    m_presentation.showImageAtClients(new Bitmap(ofd.FileName));
            }
        }

        private void menuDecorationLevel_Click(object sender, EventArgs e)
        {
            m_presentation.setImageDecorationLevel((DecorationLevel)((ToolStripItem)sender).Tag);
        }

        private void menuShowFloorplan_Click(object sender, EventArgs e) { m_presentation.showFloorplanAtClients(); }

        private void menuPlaySound_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Sound|*.wav;*.mp3;*.ogg|*.*|*.*";
                ofd.InitialDirectory = Options.getDefaultDirectory(Options.DefaultDirectory.SOUNDS);
                if (ofd.ShowDialog(this) == DialogResult.OK)
                    m_presentation.playSoundAtClients(ofd.FileName, sender == menuPlaySoundLoop);
            }
        }

        private void menuStopSound_Click(object sender, EventArgs e) { m_presentation.stopSoundAtClients(); }

        private void presentation_OnActorReceived(string xmlTree, string clientName)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new PresentationServer.ActorReceivedHandler(presentation_OnActorReceived), xmlTree, clientName);
                return;
            }
            // The XML string is encoded as UTF-8 bytes into a stream for CharManager; when parsing
            // fails, C is null and nothing is added.
            CharManager cm = new CharManager(new MemoryStream(Encoding.UTF8.GetBytes(xmlTree)), false, false);
            if (cm.C == null)
                return;
            addActor(cm);
            statusReport(clientName + ": " + cm.C.Name);
        }
        #endregion

        #region plug-ins
        private void Form1_Load(object sender, EventArgs e)
        {
            m_plugins = new PluginHost();
            m_plugins.loadPlugins();
            // Actors added before Load, for example from the constructor, reach the plug-ins here.
            foreach (ActorManager am in m_actors)
                m_plugins.addActor(am);
            foreach (ISquadManagerPlugin plugin in m_plugins.Plugins)
            {
                string name = m_plugins.getName(plugin) ?? plugin.GetType().Name;
                UserControl ui = m_plugins.getUI(plugin);
                ToolStripMenuItem item = new ToolStripMenuItem(name);
                menuPlugins.DropDownItems.Add(item);
                // Every plug-in gets a menu item, but only one with a UI gets a tab page and a
                // working item.
                if (ui == null)
                {
                    item.Enabled = false;
                    continue;
                }
                TabPage page = new TabPage(name);
                ui.Dock = DockStyle.Fill;
                page.Controls.Add(ui);
                tabPlugins.TabPages.Add(page);
                item.Tag = page;
                item.Click += menuPluginItem_Click;
            }
            // The menu and the tab panel are shown only when plug-ins, or plug-in pages, exist.
            menuPlugins.Enabled = menuPlugins.DropDownItems.Count > 0;
            tabPlugins.Visible = splitterPlugins.Visible = tabPlugins.TabPages.Count > 0;
        }

        private void menuPluginItem_Click(object sender, EventArgs e)
        {
            // Reveals the panel even if it was hidden, then selects the page stored in the item's
            // Tag.
            tabPlugins.Visible = splitterPlugins.Visible = true;
            tabPlugins.SelectedTab = (TabPage)((ToolStripItem)sender).Tag;
        }
        #endregion

        #region tools and options
        private void menuMapTools_Click(object sender, EventArgs e)
        {
            // The toolbox needs a loaded map; a new toolbox opens on each click.
            if (imageViewer.Image == null)
            {
                MessageBox.Show(this, Messages.ABlueprintHasToBeLoadedFirst, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            NavigationMeshToolbox toolbox = new NavigationMeshToolbox(imageViewer);
            toolbox.Show(this);
        }

        private void menuOptions_Click(object sender, EventArgs e)
        {
            using (OptionDialog od = new OptionDialog())
            {
                // Settings are saved and applied only when the dialog returns OK.
                if (od.ShowDialog(this) != DialogResult.OK)
                    return;
            }
            Options.saveConfig();
            imageViewer.MetricSystem = !Options.PreferImperialUnitsOverMetric;
            foreach (ActorManager am in m_actors)
                if (am.Box != null)
                    am.Box.switchToAlternativeView(Options.DisplayAlternativeInfoOnCharBox);
        }

        private void menuExit_Click(object sender, EventArgs e) { Close(); }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            Application.RemoveMessageFilter(this);
            // Unsaved changes go to the autosave file, which menuOpenAutosave_Click can reopen.
            if (!m_scene.Saved)
                m_scene.autoSave();
            Options.saveConfig();
            m_presentation.Dispose();
        }
        #endregion

        #region shutter hotkey
        /// <summary>
        /// The Win32 key-down message code.
        /// </summary>
        private const int WM_KEYDOWN = 0x100;

        /// <summary> The shutter hotkey hides and shows the registered shutters (not while text is typed). </summary>
        public bool PreFilterMessage(ref Message m)
        {
            // Returning false passes the key on; returning true swallows it, and that happens only
            // after a toggle.
            if (m.Msg != WM_KEYDOWN || m_textInputBlocked || ((Keys)(int)m.WParam.ToInt64() & Keys.KeyCode) != ShutterHotkey)
                return false;
            Control target = Control.FromHandle(m.HWnd);    // on Mono a ComboBox keeps the focus of its edit part
            // Text boxes and editable combo boxes receive the key normally; a DropDownList combo
            // takes no typed text, so the hotkey fires there.
            if (target is TextBoxBase || target is ComboBox && ((ComboBox)target).DropDownStyle != ComboBoxStyle.DropDownList)
                return false;
            toggleShutters();
            return true;
        }

        public void toggleShutters()
        {
            m_shutterDown = !m_shutterDown;
            // Disposed labels are dropped before the new state is applied; showing a label also
            // brings it in front of its siblings.
            m_shutters.RemoveAll(l => l.IsDisposed);
            foreach (Label l in m_shutters)
            {
                l.Visible = m_shutterDown;
                if (m_shutterDown)
                    l.BringToFront();
            }
        }
        #endregion
    }
}
