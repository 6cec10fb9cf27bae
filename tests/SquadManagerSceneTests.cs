/*
 * Tests that a scene built in the main window survives a round trip through its file: floorplan,
 * actors with their damage, markers, fog of war, notes, external actions and file paths. Each test
 * starts Form1 with options and application data under one temporary folder and works in its own
 * subfolder. Menu items are private fields that the tests read and click by name. Modal dialogs
 * block the click that opens them, so a WinForms timer answers them from inside their message
 * loop. The title bar is checked throughout, because its trailing " *" shows whether the scene has
 * unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ImageViewer;
using Squad_Manager.Actors;
using Squad_Manager.General;
using Squad_Manager.UI;
using Xunit;
using static Tests.SquadManagerStart;

namespace Tests
{
    // scenes opened and saved from the main window's Szene menu
    [Collection("SquadManager")]
    public class SquadManagerSceneTests
    {
        /// <summary>
        /// Flags for reaching the form's private menu fields. Without NonPublic, GetField finds
        /// none of them.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Computed once for the whole class. The GUID keeps separate runs from seeing each other's
        /// files, and each test adds a named subfolder below it.
        /// </summary>
        static readonly string s_dir = Path.Combine(Path.GetTempPath(), "sm-scene-" + Guid.NewGuid().ToString("N"));

        /// <summary> Form1 as Main starts it, options and application data in a temp folder, characters saved there too. </summary>
        static Form1 start(string dir)
        {
            // The application data folder is shared by all tests of this class, while the
            // characters folder is this test's own. It is set after the options are started so
            // that it is the one in effect when characters without a file are saved.
            Directory.CreateDirectory(dir);
            startOptions(Path.Combine(s_dir, "appdata"));
            Options.changeDefaultDirectory(Options.DefaultDirectory.CHARACTERS, dir);
            Form1 f = new Form1(new string[0]);
            f.Show();
            // Lets the shown form handle its pending messages before the test starts driving it.
            Application.DoEvents();
            return f;
        }

        /// <summary>
        /// A misspelt field name makes GetField return null, so the test fails with a
        /// NullReferenceException rather than silently doing nothing.
        /// </summary>
        static void click(Form1 f, string menuItem)
        {
            ((ToolStripMenuItem)typeof(Form1).GetField(menuItem, Private).GetValue(f)).PerformClick();
        }

        /// <summary>
        /// Writes a blank 200×100 bitmap. That size is what the reopened scene's layout image is
        /// compared against.
        /// </summary>
        static string floorplan(string dir)
        {
            string file = Path.Combine(dir, "plan.png");
            using (Bitmap b = new Bitmap(200, 100))
                b.Save(file);
            return file;
        }

        /// <summary> A character with its own file, added to the main window. </summary>
        static CharManager hero(Form1 f, string file)
        {
            // The actor is exported before FilenameFull is set, so the scene refers to a file that
            // already exists and can be read back when the scene is opened.
            CharManager cm = new CharManager(new Character("Anna", Character.Race.NORM));
            cm.exportActorToFile(file);
            cm.FilenameFull = file;
            f.addActor(cm);
            return cm;
        }

        /// <summary> Runs action while a timer answers each modal dialog (MessageBox, SceneActions) with answer; returns them. </summary>
        static List<Form> answering(Action<Form> answer, Action action)
        {
            // Forms already handled are remembered so that a dialog which is still closing is not
            // answered twice. The returned list lets a test count how many dialogs appeared.
            var seen = new List<Form>();
            // The timer runs on the UI thread, and the nested message loop of a modal dialog keeps
            // delivering its ticks while the action is blocked.
            var t = new System.Windows.Forms.Timer { Interval = 30 };
            t.Tick += delegate
            {
                // Only modal, visible forms qualify, which leaves out the main window and
                // non-modal windows such as the notes. Of several, the most recently opened one is
                // taken.
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && !seen.Contains(x));
                if (open == null) return;
                seen.Add(open);
                answer(open);
            };
            t.Start();
            // The timer is stopped and disposed even if the action throws, so it cannot go on
            // answering dialogs of later tests.
            try { action(); } finally { t.Stop(); t.Dispose(); }
            return seen;
        }

        [Fact]
        public void SceneSavedAsSavedAndOpenedBringsBackMapActorWithDamageMarkersAndFog()
        {
            string dir = Path.Combine(s_dir, "saved");
            using (Form1 f = start(dir))
            {
                click(f, "menuNewScene");
                string plan = floorplan(dir);
                f.loadFloorplan(plan);
                CharManager anna = hero(f, Path.Combine(dir, "anna.xml"));
                // Sets 3 physical and 2 stun, going by the reading of the reopened character
                // below.
                anna.C.setDamage(3, 2, 0);
                anna.setMarker(new Marker(Marker.Style.Square, Color.Blue, 12) { Coord = new Point(40, 30) });
                // A marker with no actor attached. After reopening, it is identified by its null
                // Data, name, place and style.
                f.getMasterLayout().addMarker(new Marker(Marker.Style.Triangle, Color.Green, 8) { Coord = new Point(150, 80), Name = "Tür" });
                // Reveals the top-left 100×50 of the map. After reopening, the points checked show
                // that the right and bottom edges are exclusive.
                f.getMasterLayout().FogOfWar.addRect(new Rectangle(0, 0, 100, 50));
                // Every change so far marks the untitled scene as unsaved.
                Assert.Equal("Squad Manager *", f.Text);

                string file = Path.Combine(dir, "lager.srscene");
                field<Scene>(f, "m_scene").saveToFile(file);                   // what "Szene speichern unter..." does after its dialog
                // Once saved, the title takes the file name without its extension, and the " *"
                // disappears.
                Assert.Equal("Squad Manager - lager", f.Text);
                f.getMasterLayout().FogOfWar.addRect(new Rectangle(0, 0, 100, 50));   // revealing the map changes the scene
                Assert.Equal("Squad Manager - lager *", f.Text);
                click(f, "menuSaveScene");                                    // to the same file again
                Assert.Equal("Squad Manager - lager", f.Text);

                click(f, "menuNewScene");
                // A new scene empties the actor list and drops the floorplan, so everything
                // checked afterwards must come from the file.
                Assert.Empty(f.getAllActors());
                Assert.Null(f.getMasterLayout().Image);
                Assert.True(f.openScene(file));
                Assert.Equal(MouseState.NOTHING, field<MouseState>(f.getMasterLayout(), "m_mouseState"));   // no restored marker on the pointer

                Assert.Equal(plan, field<Scene>(f, "m_scene").Floorplan);
                Assert.Equal(new Size(200, 100), f.getMasterLayout().Image.Size);
                CharManager again = f.getAllActors().Single().isCharManager();
                // The stun reading comes first, then physical: 2 and 3, as set before saving.
                Assert.Equal(new[] { 2, 3 }, new[] { again.C.getCurrentDamage(true), again.C.getCurrentDamage(false) });
                Assert.NotNull(again.Box);
                Marker[] markers = f.getMasterLayout().getAllMarkers();
                Assert.Contains(markers, m => m.Data == again && m.Coord == new Point(40, 30) && m.MarkerStyle == Marker.Style.Square);
                Assert.Contains(markers, m => m.Data == null && m.Name == "Tür" && m.Coord == new Point(150, 80) && m.MarkerStyle == Marker.Style.Triangle);
                Selection fog = f.getMasterLayout().FogOfWar;
                // (0,0) and (99,49) lie inside the revealed 100×50 rectangle, while (100,49) and
                // (50,50) lie just past its right and bottom edges.
                Assert.True(fog.isVisible(new Point(0, 0)) && fog.isVisible(new Point(99, 49)));
                Assert.False(fog.isVisible(new Point(100, 49)) || fog.isVisible(new Point(50, 50)));
                // Opening leaves the scene unchanged, so the title has no " *".
                Assert.Equal("Squad Manager - lager", f.Text);
                again.C.setEdge(2);                                            // an opened actor edited on its sheet changes the scene
                Assert.Equal("Squad Manager - lager *", f.Text);
            }
        }

        [Fact]
        public void UnsavedSceneIsAutosavedOnClosingAndOpenedAgainAfterTheRestart()
        {
            string dir = Path.Combine(s_dir, "autosave");
            string name;
            using (Form1 f = start(dir))
            {
                click(f, "menuNewScene");
                // The actor is read back from the main window, because the menu creates it there.
                click(f, "menuNewCharacter");                                 // a character without a file of its own
                CharManager cm = f.getAllActors().Single().isCharManager();
                name = cm.C.Name;
                cm.C.setDamage(4, 0, 0);
                // Closing the main window with unsaved changes writes the autosave. Characters
                // without a file of their own are saved into the characters folder with an
                // "autosave - " prefix.
                f.Close();
            }
            string autosave = Scene.getAutosaveFilename();
            // The autosave goes to the user's application data folder, not to this test's folder.
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "autosave.srscene"), autosave);
            Assert.True(File.Exists(autosave));
            Assert.True(File.Exists(Path.Combine(dir, "autosave - " + Scene.secureFilename(name) + ".xml")));

            // A second Form1 over the same folders stands in for restarting the program.
            using (Form1 f = start(dir))
            {
                click(f, "menuOpenAutosave");
                CharManager cm = f.getAllActors().Single().isCharManager();
                Assert.Equal(name, cm.C.Name);
                Assert.Equal(4, cm.C.getCurrentDamage(false));
                Assert.Null(field<Scene>(f, "m_scene").SavedFilename);         // "Szene speichern" asks for a name
                // The autosave is opened without a name and without unsaved changes, so the title
                // shows neither.
                Assert.Equal("Squad Manager", f.Text);
            }
        }

        [Fact]
        public void NotesAreKeptAndExternalActionsRunWhenTheSceneIsOpened()
        {
            string dir = Path.Combine(s_dir, "notes");
            using (Form1 f = start(dir))
            {
                click(f, "menuNewScene");
                // The notes window is not modal: the click returns with it open, so it is found
                // among the open forms.
                click(f, "menuSceneNotes");
                SceneNotes notes = Application.OpenForms.OfType<SceneNotes>().Single();
                field<TextBox>(notes, "textName").Text = "Lagerhalle";
                field<TextBox>(notes, "textNotes").Text = "Wachen um 22 Uhr";
                notes.Close();                                                // the scene takes both over and autosaves
                Assert.Equal("Squad Manager - Lagerhalle *", f.Text);
                // The autosave written when the notes closed already contains the new notes.
                Assert.Contains("Wachen um 22 Uhr", File.ReadAllText(Scene.getAutosaveFilename()));

                string ran = Path.Combine(dir, "ran.txt"), script = Path.Combine(dir, "action.sh");
                // The script leaves a file behind when it runs. chmod makes it executable, so the
                // test needs a system with /bin/sh and chmod.
                File.WriteAllText(script, "#!/bin/sh\necho ok > '" + ran + "'\n");
                Process.Start("chmod", "+x " + script).WaitForExit();
                // The scene actions dialog is modal, so the command is typed, added and confirmed
                // from the timer while the menu click waits.
                answering(d =>
                {
                    field<TextBox>(d, "textCommand").Text = script;
                    field<Button>(d, "buttonAdd").PerformClick();
                    field<Button>(d, "buttonOK").PerformClick();
                }, () => click(f, "menuSceneActions"));
                Assert.Equal(script, field<Scene>(f, "m_scene").externalActionGetCommand(0));

                string file = Path.Combine(dir, "notes.srscene");
                field<Scene>(f, "m_scene").saveToFile(file);
                Assert.False(File.Exists(ran));                               // actions run on opening only
                click(f, "menuNewScene");
                Assert.True(f.openScene(file));
                Assert.Equal("Lagerhalle", field<Scene>(f, "m_scene").Name);
                Assert.Equal("Wachen um 22 Uhr", field<Scene>(f, "m_scene").Notes);
                // Actions start in their own process, so the test waits up to 100 × 50 ms = 5 s
                // for the script's file to appear.
                for (int i = 0; i < 100 && !File.Exists(ran); i++)
                    Thread.Sleep(50);
                Assert.True(File.Exists(ran));
            }
        }

        [Fact]
        public void FilesThatAreNoSceneOrFailTheSchemaShowTheMessageAndLeaveTheSceneAsItWas()
        {
            string dir = Path.Combine(s_dir, "bad");
            using (Form1 f = start(dir))
            {
                click(f, "menuNewScene");
                CharManager anna = hero(f, Path.Combine(dir, "anna.xml"));
                Scene current = field<Scene>(f, "m_scene");
                string text = Path.Combine(dir, "text.srscene"), wrong = Path.Combine(dir, "wrong.srscene");
                // Plain text, so it cannot be read as XML at all.
                File.WriteAllText(text, "keine Szene");
                // Well-formed XML with an element that the scene schema does not allow.
                File.WriteAllText(wrong, "<SRSquadManager xmlns=\"http://www.squadtool.example/sr/squad_manager\"><Scene><Bogus/></Scene></SRSquadManager>");
                foreach (string file in new[] { text, wrong })
                {
                    // Starts true so that a false afterwards proves openScene returned false, not
                    // that the call never ran.
                    bool opened = true;
                    List<Form> shown = answering(d => d.Close(), () => opened = f.openScene(file));
                    Assert.False(opened);
                    Assert.Single(shown);                                     // the code's own error message
                    // A failed open keeps the same scene object and its actors.
                    Assert.Same(current, field<Scene>(f, "m_scene"));
                    Assert.Same(anna, f.getAllActors().Single());
                }
            }
        }

        [Fact]
        public void RelativePathsOfCharactersAndFloorplanResolveAgainstTheSceneFolderAndMissingOnesAreReported()
        {
            string dir = Path.Combine(s_dir, "relative");
            // The working folder belongs to the whole process, so it is restored in the finally
            // block for the tests that follow.
            string cwd = Environment.CurrentDirectory;
            using (Form1 f = start(dir))
            {
                // The characters folder is moved away from where the character file lies, so that
                // folder cannot be what finds the file on opening.
                Options.changeDefaultDirectory(Options.DefaultDirectory.CHARACTERS, Path.Combine(dir, "characters"));
                click(f, "menuNewScene");
                string plan = floorplan(dir);
                f.loadFloorplan(plan);
                hero(f, Path.Combine(dir, "hero.xml"));
                string file = Path.Combine(dir, "rel.srscene");
                field<Scene>(f, "m_scene").saveToFile(file);
                string xml = File.ReadAllText(file);
                Assert.Contains(">plan.png</", xml);                          // stored relative to the scene's folder
                Assert.Contains(">hero.xml</", xml);
                // Adds a character entry whose relative file does not exist, to provoke an error
                // while loading.
                File.WriteAllText(file, xml.Replace("</Scene>", "<Character><Filename>gone.xml</Filename></Character></Scene>"));
                try
                {
                    Environment.CurrentDirectory = dir;                       // the scene lies in the working folder
                    click(f, "menuNewScene");
                    // Opening still succeeds despite the missing character, and a single dialog
                    // reports the problems.
                    List<Form> shown = answering(d => d.Close(), () => Assert.True(f.openScene(file)));
                    Assert.Single(shown);                                     // LastErrors shown
                    Assert.Contains("gone.xml", field<Scene>(f, "m_scene").LastErrors);
                    Assert.Equal(plan, field<Scene>(f, "m_scene").Floorplan);
                    // The relative name stored in the file becomes a full path again after
                    // opening.
                    Assert.Equal(Path.Combine(dir, "hero.xml"), f.getAllActors().Single().FilenameFull);
                }
                finally { Environment.CurrentDirectory = cwd; }
            }
        }
    }
}
