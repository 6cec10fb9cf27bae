/*
 * Drives the Squad Manager main window end to end under xUnit. Each test starts a Form1 through
 * the shared start helpers and acts on it through its menus, through private handlers reached by
 * reflection and through public methods. It then checks the controls, files and option values that
 * result. All tests sit in one named collection, so xUnit does not run them in parallel with other
 * classes of that collection, which matters because Options, HouseRules and Form1.getInstance are
 * static. Every file goes under one temporary folder made for the run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Squad_Manager;
using Squad_Manager.Actors;
using Squad_Manager.General;
using Squad_Manager.Technical;
using Squad_Manager.UI;
using Xunit;
using static Tests.SquadManagerStart;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Tests
{
    // the main window as Program.Main starts it, and the rules behind its jobs
    [Collection("SquadManager")]
    public class SquadManagerMainTests
    {
        /// <summary>
        /// Flags for the private instance fields and methods that the tests reach by reflection:
        /// menu items, event handlers and the dialogs' controls.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// The GUID makes the folder unique per run, so files left by an earlier run cannot satisfy
        /// or break a check; being static, it is shared by every test in the class.
        /// </summary>
        static readonly string s_dir = Path.Combine(Path.GetTempPath(), "sm-main-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Every test but the first-start and read-only tests uses the same appdata folder, so
        /// option changes saved by one test are read by the next unless undone.
        /// </summary>
        static Form1 start() { return startForm1(Path.Combine(s_dir, "appdata")); }

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt menu field fails here with a
        /// NullReferenceException; PerformClick raises the item's Click as a user click would.
        /// </summary>
        static void click(Form1 f, string menuItem)
        {
            ((ToolStripMenuItem)typeof(Form1).GetField(menuItem, Private).GetValue(f)).PerformClick();
        }

        /// <summary>
        /// Natural and augmented values are set alike because the box ordering test later changes
        /// only the augmented ones to break initiative ties.
        /// </summary>
        static CharManager character(string name, bool npc, int rea, int intu)
        {
            Character c = new Character(name, Character.Race.NORM);
            c.getAttribute(Attribute.Type.REA).setNaturalValue(rea);
            c.getAttribute(Attribute.Type.REA).setAugmentedValue(rea);
            c.getAttribute(Attribute.Type.INT).setNaturalValue(intu);
            c.getAttribute(Attribute.Type.INT).setAugmentedValue(intu);
            return new CharManager(c, npc);
        }

        [Fact]
        public void StartShowsTheMainWindowWithTheMapAndCreatesTheOptionsFile()
        {
            // A fresh folder with no options file yet, so startOptions has to create one there.
            string appData = Path.Combine(s_dir, "first-start");
            Directory.CreateDirectory(appData);
            string file = startOptions(appData);
            Assert.StartsWith(appData, file);
            Assert.True(File.Exists(file));                               // copied from the program's folder

            using (Form1 f = new Form1(new string[0]))
            {
                f.Show();
                Application.DoEvents();
                // The form registers itself as the single instance that static calls such as
                // statusReport use.
                Assert.Same(f, Form1.getInstance());
                Assert.True(File.Exists(Form1.getRootDir() + "SquadManagerSchema.xsd"));
                Assert.True(f.getMasterLayout().Visible && f.getMasterLayout().Parent == f);

                string plan = Path.Combine(s_dir, "plan.png");
                // A blank 200 by 100 image is enough to check that the map takes the file's size.
                using (Bitmap b = new Bitmap(200, 100)) b.Save(plan);
                Assert.True(f.loadFloorplan(plan));
                Assert.Equal(new Size(200, 100), f.getMasterLayout().Image.Size);
                // A loaded floorplan becomes entry 0 of the image MRU list.
                Assert.Equal(plan, Options.getImageMRU(0));
            }
        }

        [Fact]
        public void NewCharacterAppearsAsABoxAndItsContextMenuOpens()
        {
            using (Form1 f = start())
            {
                click(f, "menuNewCharacter");
                ActorManager am = f.getAllActors()[0];
                Assert.NotNull(am.isCharManager());
                // Cast turns the non-generic control collection into a list that Assert.Contains
                // accepts.
                Assert.Contains(am.Box, field<FlowLayoutPanel>(f, "flowActors").Controls.Cast());

                ContextMenuStrip menu = am.Box.ContextMenuStrip;
                menu.Show(am.Box, new Point(10, 10));                     // raises Opening, which shows it to the left
                Application.DoEvents();
                Assert.True(menu.Visible);
                menu.Close();
            }
        }

        [Fact]
        public void CharacterSavedAndOpenedAgainAndFilesThatAreNoCharacter()
        {
            using (Form1 f = start())
            {
                CharManager anna = character("Anna", false, 4, 3);
                f.addActor(anna);
                string file = Path.Combine(s_dir, "anna.xml");
                anna.exportActorToFile(file);                             // gives the actor its file
                // Simulates a click on Anna's box, as the save menu is then expected to act on
                // her.
                typeof(Form1).GetMethod("box_BoxClicked", Private).Invoke(f, new object[] { anna.Box, null });
                anna.C.Name = "Anna B.";
                click(f, "menuSaveCharacter");                            // saves to its file and into the MRU
                Assert.Contains(file, Options.characterGetAllKnownFiles());

                // Reading the file back checks both the renamed value and that the GUID survives
                // the round trip.
                CharManager again = new CharManager(file, false, true);
                Assert.Equal("Anna B.", again.C.Name);
                Assert.Equal(anna.C.Guid, again.C.Guid);

                string text = Path.Combine(s_dir, "notes.xml");
                File.WriteAllText(text, "no xml at all");
                // Text that is not XML gives a manager with no character rather than an exception.
                Assert.Null(new CharManager(text, false, true).C);

                string damaged = Path.Combine(s_dir, "damaged.xml");           // fails the schema, the parser still finds the name
                File.WriteAllText(damaged, "<Shadowrun xmlns=\"http://www.squadmanager.example/sr/characters.xsd\"><Character><Name>Bruno</Name><Wrong/></Character></Shadowrun>");
                Assert.Equal("Bruno", new CharManager(damaged, false, true).C.Name);
                // A second damaged file checks that awakened status and resonance are still read
                // when the schema check fails.
                File.WriteAllText(damaged, "<Shadowrun xmlns=\"http://www.squadmanager.example/sr/characters.xsd\"><Character><Name>Tessa</Name><Awakened>Technomancer</Awakened><Magic>0</Magic><Resonance>4</Resonance><Wrong/></Character></Shadowrun>");
                Character tessa = new CharManager(damaged, false, true).C;
                Assert.Equal(Character.Awakened.TECHONMANCER, tessa.getMagicalStatus());
                Assert.Equal(4, tessa.getAttributeValue(Attribute.Type.RES, true));
            }
        }

        [Fact]
        public void CombatTurnAsksPlayersRollsNpcsSortsAndRemovesBoxes()
        {
            using (Form1 f = start())
            {
                CharManager pc = character("Runner", false, 3, 3);
                CharManager npc = character("Guard", true, 3, 3);
                f.addActor(npc);
                f.addActor(pc);

                // answer the initiative dialog of the player character with 30
                var answer = new System.Windows.Forms.Timer { Interval = 50 };
                int asked = 0;
                answer.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms)
                        if (open is AskForInitiative)
                        {
                            // Counts the dialogs answered; only the player character is asked, so
                            // one is expected.
                            asked++;
                            field<TextBox>(open, "textIni").Text = "30";
                            // A tick handles at most one dialog, then waits for the next tick.
                            typeof(AskForInitiative).GetMethod("buttonOK_Click", Private).Invoke(open, new object[] { null, EventArgs.Empty });
                            break;
                        }
                };
                answer.Start();
                click(f, "menuNewCombatTurn");
                answer.Stop();

                Assert.Equal(1, asked);
                Assert.Equal(30, pc.A.getCurrentIni());
                Assert.True(npc.A.getCurrentIni() > 0 && npc.A.getCurrentIni() < 30);   // rolled: 6 + up to 6 hits
                FlowLayoutPanel flow = field<FlowLayoutPanel>(f, "flowActors");
                // With 30 the player outranks the rolled NPC and is sorted to the front of the
                // panel.
                Assert.Same(pc.Box, flow.Controls[0]);

                click(f, "menuNextPass");
                // One pass each for these attribute values, so after the next pass none remain.
                Assert.Equal(0, pc.A.getRemainingPasses());

                CharacterBox box = npc.Box;
                f.removeActor(npc);
                // The removed box is kept in a local because the actor no longer lists it.
                Assert.DoesNotContain(box, flow.Controls.Cast());
                Assert.Single(f.getAllActors());
            }
        }

        [Fact]
        public void OptionsDialogChangesSurviveARestart()
        {
            using (Form1 f = start())
            {
                string chars = Directory.CreateDirectory(Path.Combine(s_dir, "chars")).FullName;
                using (OptionDialog od = new OptionDialog())
                {
                    field<TextBox>(od, "textDirCharFiles").Text = chars;
                    // Simulates checking the Arsenal item: new state Checked, old state Unchecked,
                    // at its index in the list.
                    od.GetType().GetMethod("checkRulebooks_ItemCheck", Private).Invoke(od, new object[] { null,
                        new ItemCheckEventArgs(indexOfRulebook(od, Options.Rulebook.Arsenal), CheckState.Checked, CheckState.Unchecked) });
                    od.checkHouseRules_ItemCheck(null, new ItemCheckEventArgs(0, CheckState.Checked, CheckState.Unchecked));
                    // Item 0 is the house rule just checked; its type is kept to look it up after
                    // the restart.
                    HouseRules.Rules rule = ((HouseRules.Rule)field<CheckedListBox>(od, "checkHouseRules").Items[0]).Type;
                    field<CheckBox>(od, "chkUseMarkerTemplates").Checked = true;
                    ((MarkerTemplatePreview)field<FlowLayoutPanel>(od, "flowMarkerTemplates").Controls["npc"]).MarkerStyle = ImageViewer.Marker.Style.Triangle;
                    // storeChanges moves the dialog's values into Options, and saveConfig writes
                    // them to the file that the restart reads.
                    od.storeChanges();
                    Options.saveConfig();

                    startOptions(Path.Combine(s_dir, "appdata"));          // restart: the file is read again
                    Assert.Equal(chars, Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS));
                    Assert.True(Options.isRulebookActive(Options.Rulebook.Arsenal));
                    Assert.True(HouseRules.isInEffect(rule));
                    Assert.Equal(ImageViewer.Marker.Style.Triangle, Options.getMarkerStyleForTarget("npc"));
                    // Switching these off again and saving keeps later tests that share this
                    // appdata folder from starting with them active.
                    HouseRules.setInEffect(rule, false);
                    Options.setRulebookActive(Options.Rulebook.Arsenal, false);
                    Options.saveConfig();
                }
            }
        }

        /// <summary>
        /// Finds a rulebook's position in the dialog's list by its _rb value; gives -1 if it is not
        /// listed.
        /// </summary>
        static int indexOfRulebook(OptionDialog od, Options.Rulebook rb)
        {
            CheckedListBox list = field<CheckedListBox>(od, "checkRulebooks");
            for (int i = 0; i < list.Items.Count; i++)
                if (((Options.RulebookHelper)list.Items[i])._rb == rb)
                    return i;
            return -1;
        }

        [Fact]
        public void StatusBarShutterHotkeyAndErrorReport()
        {
            using (Form1 f = start())
            {
                // statusReport is called off the UI thread; DoEvents lets any update posted to the
                // form run before the label is read.
                Thread t = new Thread(() => Form1.statusReport("from a worker"));
                t.Start();
                t.Join();
                Application.DoEvents();
                Assert.Equal("from a worker", field<ToolStripStatusLabel>(f, "statusLabel").Text);

                Label shutter = new Label { Visible = false };
                f.registerShutter(shutter);
                // A WM_KEYDOWN message for B, addressed to the form itself.
                Message key = Message.Create(f.Handle, 0x100, (IntPtr)(int)Keys.B, IntPtr.Zero);
                f.blockTextInput(true);
                // A false return means the filter lets the message through rather than handling
                // it.
                Assert.False(f.PreFilterMessage(ref key));                // typing text: the hotkey does nothing
                f.blockTextInput(false);
                // True means the key is handled as the hotkey, which toggles the shutter: the
                // first press shows it, the next hides it.
                Assert.True(f.PreFilterMessage(ref key));
                Assert.True(shutter.Visible);
                f.PreFilterMessage(ref key);
                Assert.False(shutter.Visible);
                // Keys whose message is addressed to a text box or combo box are not taken as the
                // hotkey.
                foreach (Control box in new Control[] { new TextBox(), new ComboBox() })   // a file dialog's name field is a ComboBox
                {
                    f.Controls.Add(box);
                    Message typed = Message.Create(box.Handle, 0x100, (IntPtr)(int)Keys.B, IntPtr.Zero);
                    Assert.False(f.PreFilterMessage(ref typed));          // a b typed into a text field stays there
                    Assert.False(shutter.Visible);
                }

                // The desktop folder is taken from this variable here, as the next assertion
                // checks, so the report lands in the temp folder.
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(s_dir, "desktop"));   // not there yet, as on a new account
                string report = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), ErrorHandling.errorReportFileName);
                Assert.StartsWith(s_dir, report);
                // The report may already exist from an earlier test, so only the text after its
                // old length is checked.
                long before = File.Exists(report) ? new FileInfo(report).Length : 0;
                Assert.True(ErrorHandling.writeFullErrorReport(new InvalidOperationException("broken on purpose")));
                string written = File.ReadAllText(report).Substring((int)before);
                Assert.Contains("broken on purpose", written);
                Assert.Contains("Root dir: " + Form1.getRootDir(), written);
            }
        }

        [Fact]
        public void CharacterBoxOrderPassesThenInitiativeThenReactionAndIntuition()
        {
            using (Form1 f = start())
            {
                CharManager a = character("A", true, 3, 3), b = character("B", true, 3, 3);
                f.addActor(a);
                f.addActor(b);
                a.A.startNewCombatTurn();
                b.A.startNewCombatTurn();

                a.A.setCurrentIni(10); b.A.setCurrentIni(12);
                // Both operators are checked, so that > and < agree on the order.
                Assert.True(b.Box > a.Box && a.Box < b.Box);

                a.A.setCurrentIni(12);                                     // tie: higher reaction first, then intuition
                a.C.getAttribute(Attribute.Type.REA).setAugmentedValue(5);
                // Equal initiative 12, but A's reaction 5 beats B's 3.
                Assert.True(a.Box > b.Box && !(a.Box < b.Box));
                a.C.getAttribute(Attribute.Type.REA).setAugmentedValue(3);
                b.C.getAttribute(Attribute.Type.INT).setAugmentedValue(4);
                // Reaction equal again at 3, so B's intuition 4 against A's 3 decides.
                Assert.True(b.Box > a.Box);

                b.A.startNextPass();                                       // no passes left: below anyone who still acts
                Assert.True(a.Box > b.Box);
            }
        }

        [Fact]
        public void ReadOnlyDefaultsWhenTheOptionsFileCannotBeCreated()
        {
            // A file stands where the appdata folder's parent should be, so the folder cannot be
            // created.
            string blocked = Path.Combine(s_dir, "a-file");
            File.WriteAllText(blocked, "");
            string file = startOptions(Path.Combine(blocked, "appdata"));
            Assert.False(File.Exists(file));                              // could not be copied: the shipped defaults are read
            // The private fullFilename field shows that Options fell back to the file in the
            // program's root folder.
            Assert.Equal(Form1.getRootDir() + "SquadManagerOptions.xml", typeof(Options).GetField("fullFilename", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
            Options.changeDefaultDirectory(Options.DefaultDirectory.BLUEPRINTS, s_dir);
            Options.saveConfig();                                         // read-only: the program's own file stays as shipped
            Assert.DoesNotContain(s_dir, File.ReadAllText(Form1.getRootDir() + "SquadManagerOptions.xml"));
            // Restores the usual options location for the tests that follow.
            startOptions(Path.Combine(s_dir, "appdata"));
        }
    }

    static class ControlCollectionExtensions
    {
        /// <summary>
        /// Copies the controls into a List&lt;Control&gt; so that xUnit's generic Contains and
        /// DoesNotContain can take them.
        /// </summary>
        public static List<Control> Cast(this Control.ControlCollection c)
        {
            List<Control> l = new List<Control>();
            foreach (Control x in c) l.Add(x);
            return l;
        }
    }
}
