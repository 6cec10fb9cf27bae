/*
 * Exercises commlink programs, persona limits, matrix damage and the NPC generator and its wizard.
 * It uses public calls, private fields read by reflection and live Windows Forms dialogs. Small
 * helpers build programs, personas and the main window. whileModal lets a test drive a modal
 * dialog by polling Application.OpenForms from a WinForms timer while the call that opened it
 * blocks. Tests that change HouseRules or Options restore them in finally blocks, and the
 * collection attribute keeps these tests from running in parallel with others of the same
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Squad_Manager;
using Squad_Manager.Actors;
using Squad_Manager.Equipment;
using Squad_Manager.General;
using Squad_Manager.UI;
using Xunit;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Tests
{
    // issues 7 and 8: commlink programs, persona limits, matrix damage, the NPC generator and its wizard
    [Collection("SquadManager")]
    public class SquadManagerMatrixWizardTests
    {
        public SquadManagerMatrixWizardTests()
        {
            // xUnit creates a new instance for each test, so this runs before every test; later
            // tests read and toggle Options and rely on it being set up.
            Options.initialize();                             // as Program.Main does before anything else
        }

        static MatrixProgram program(string english, int rank, bool loaded = false)
        {
            // The program type is always Hacking whatever the name; the English name is translated
            // to the locale name that findProgram and the persona's rules use. loaded sets
            // IsActive, which the tests count as a loaded program.
            MatrixProgram p = new MatrixProgram(MatrixProgram.ProgramType.Hacking, MatrixProgram.translateEnglishProgramToLocale(english), rank);
            p.IsActive = loaded;
            return p;
        }

        static PersonaManager persona(Commlink link)
        {
            // The character only carries the commlink; the persona is looked up by the same link
            // object after addCommlink.
            CharManager cm = new CharManager(new Character("Decker", Character.Race.NORM), true);
            cm.addCommlink(link);
            return cm.getPersona(link);
        }

        static Form1 mainWindow()
        {
            // Reuses the live main window so tests share it; one disposed by an earlier test, such
            // as one in a using block, is replaced. Show makes it visible so its boxes and menus
            // exist.
            Form1 f = Form1.getInstance();
            if (f == null || f.IsDisposed)
                f = new Form1();
            f.Show();
            return f;
        }

        static T privateField<T>(object o, string name)
        {
            // The field is found by exact name; a renamed field gives a null FieldInfo and a
            // NullReferenceException, and a wrong T makes the cast throw.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary> Runs show() (which opens a modal T) while a timer hands the open T to act once. </summary>
        static void whileModal<T>(Action show, Action<T> act) where T : Form
        {
            // A WinForms timer ticks through the message loop, which the modal dialog's own loop
            // keeps pumping while show blocks. Each tick looks for the dialog, and the timer stops
            // before act, so act runs at most once.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // Visible skips forms of type T that are created but not yet shown, or hidden
                // while closing.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(d => d.Visible);
                if (dialog == null)
                    return;
                timer.Stop();
                act(dialog);
            };
            timer.Start();
            // If no T ever appears, show returns normally and the finally still stops the timer,
            // so it can't fire in a later test.
            try { show(); } finally { timer.Stop(); }
        }

        [Fact]
        public void ProgramsAreSavedWithTheCommlinkAndReadBack()
        {
            Commlink link = new Commlink();
            link.Response = 4;
            link.System = 4;
            link.addProgram(program("Attack", 5, true));
            link.addProgram(program("Analyze", 2));
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            // Round trip: the persona is written to XML in memory, parsed and the commlink read
            // back from the root element. Both rank and loaded flag must survive.
            persona(link).exportActorToFile(writer, "urn:test");
            writer.Flush();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text.ToString());

            Commlink back = PersonaManager.importFromXML(doc.DocumentElement);
            Assert.Equal(2, back.getNbOfPrograms());
            MatrixProgram attack = back.findProgram("Angriff");      // the persona's rules look programs up by these names
            Assert.Equal(new object[] { 5, true }, new object[] { attack.Rank, attack.IsActive });
            Assert.False(back.findProgram("Analyse").IsActive);
            // Only Attack was loaded, so one loaded program.
            Assert.Equal(1, back.getNbOfLoadedPrograms());
        }

        [Fact]
        public void PersonaLimitsAndLoadedProgramPenalty()
        {
            Commlink link = new Commlink();
            link.Response = 3;
            link.System = 5;                                  // System never exceeds Response, it is the processor limit
            Assert.Equal(new uint[] { 3, 3 }, new[] { link.System, link.ProcessorLimit });
            List<MatrixProgram> programs = new[] { "Analyze", "Browse", "Edit", "Attack" }.Select(n => program(n, 3)).ToList();
            programs.ForEach(p => link.addProgram(p));
            int statsChanged = 0;
            // Counts every stats change the commlink raises, whatever its arguments.
            link.OnStatsChanged += (n, r, s, f, y) => statsChanged++;

            // Two loaded programs against a processor limit of 3 give no penalty yet.
            programs[0].IsActive = programs[1].IsActive = true;
            Assert.Equal(0, link.ResponseModifier);
            programs[2].IsActive = true;                      // a full processor limit of loaded programs costs a point of Response
            Assert.Equal(-1, link.ResponseModifier);
            Assert.Equal(3, statsChanged);                    // each load reaches the persona through the program's change event
            link.Response = 2;                                // lowers System and so the processor limit
            programs[3].IsActive = true;
            Assert.Equal(-2, link.ResponseModifier);

            link.restartNode();                               // a restart unloads everything
            Assert.Equal(0, link.getNbOfLoadedPrograms());
        }

        [Fact]
        public void MatrixDamageIsResistedByLoadedArmorUpToSystem()
        {
            HouseRules.setInEffect(HouseRules.Rules.SubtractArmorFromDamage, true);   // armor counts as hits: no dice
            try
            {
                Commlink link = new Commlink();
                link.Response = 4;
                link.System = 3;
                // The Firewall modifier of -1 leaves the defence without its own dice too, so only
                // DV, net hits and armor decide.
                link.ResponseModifier = -4;                   // no dice for the defence either
                link.FirewallModifier = -1;
                MatrixProgram armor = program("Armor", 5);
                link.addProgram(armor);
                PersonaManager pm = persona(link);

                // Unloaded armor adds nothing: 5 + 2 = 7 boxes.
                Assert.Equal(7, pm.takeDamage(5, PersonaManager.DamageType.Matrix, 2, false, false));   // DV 5 + 2 net hits, armor not loaded
                armor.IsActive = true;
                // Damage is reset so the next result can be read straight off the track.
                pm.P.setDamage(0);
                // Worked: 5 + 2 - min(5, 3) = 4, and the whole 4 lands on the persona's track.
                Assert.Equal(4, pm.takeDamage(5, PersonaManager.DamageType.Matrix, 2, false, false));   // armor 5 counts only up to System 3
                Assert.Equal(4, pm.P.getCurrentDamage());
                Assert.Equal(-1, pm.takeDamage(5, PersonaManager.DamageType.Stun, 2, false, false));    // biofeedback can't hit in AR
                // -1 is what takeDamage returns when nothing is taken.
                Assert.Equal(-1, pm.takeDamage(5, PersonaManager.DamageType.Matrix, 0, false, false));  // no hits, no damage
            }
            finally
            {
                // Restored even if an assert fails, so later tests roll armor dice again.
                HouseRules.setInEffect(HouseRules.Rules.SubtractArmorFromDamage, false);
            }
        }

        [Fact]
        public void ActivatingACommlinkAddsItsPersonaToTheMainWindowAndDeactivatingOrRemovingTakesItOut()
        {
            Form1 f = mainWindow();
            CharManager cm = new CharManager(new Character("Deckerin", Character.Race.ELF), false);
            Commlink link = new Commlink();
            cm.addCommlink(link);
            PersonaManager pm = cm.getPersona(link);

            cm.activateCommlink(link, true);                  // the sheet's commlink list does this on a tick
            Assert.Contains(pm, f.getAllActors());
            // Activation also gives the persona a box in the window.
            Assert.NotNull(pm.Box);
            cm.activateCommlink(link, false);
            Assert.DoesNotContain(pm, f.getAllActors());
            cm.activateCommlink(link, true);
            cm.removeCommlink(link);                          // removing an active commlink takes its persona along
            Assert.DoesNotContain(pm, f.getAllActors());
            // The commlink is gone from the character as well as from the window.
            Assert.Equal(0, cm.C.getNbOfCommlinks());
        }

        [Fact]
        public void CommlinkSheetShowsThePersonaOpenedFromItsBox()
        {
            mainWindow();
            Commlink link = new Commlink();
            link.Name = "Sony Emperor";
            link.Response = 4;
            link.System = 3;
            link.addProgram(program("Attack", 4, true));
            PersonaManager pm = persona(link);
            pm.openMainWindow();                              // the persona box's double click and "Kommlink anzeigen"
            // The sheet is held in the persona's private field; the test reads it there so it can
            // close it in finally and not leave it open for later tests.
            CommlinkSheet sheet = privateField<CommlinkSheet>(pm, "m_sheet");
            try
            {
                Assert.Contains(pm.P.Name, sheet.Text);
                Assert.Equal("Sony Emperor", privateField<TextBox>(sheet, "textName").Text);
                // System 3 is below Response 4, so the sheet shows it unclamped.
                Assert.Equal(3, privateField<NumericUpDown>(sheet, "numSystem").Value);
                CheckedListBox programs = privateField<CheckedListBox>(sheet, "listPrograms");
                // Only the loaded Attack program is checked in the list.
                Assert.Equal(new object[] { link.findProgram(0) }, programs.CheckedItems.Cast<object>());
            }
            finally
            {
                sheet.Close();
            }
        }

        [Fact]
        public void PlayerRestartWithNoHitsTakesTheLongestTime()
        {
            Commlink link = new Commlink();
            link.Response = 3;
            link.System = 3;
            link.addProgram(program("Analyze", 3, true));
            PersonaManager pm = persona(link);
            pm.NPC = false;                                   // a player rolls himself and enters his hits
            // Damage is set so the restart's clearing of the track can be seen.
            pm.P.setDamage(2);
            int cycles = 0;
            // The hits dialog is accepted as it opens, which enters 0 hits; restartCommlink
            // returns the number of cycles.
            whileModal<AskForTestResult>(() => cycles = pm.restartCommlink(false), d => d.AcceptButton.PerformClick());
            Assert.Equal(11, cycles);                         // 0 hits counts as 1: 10/1 + 1
            Assert.Equal(0, link.getNbOfLoadedPrograms());
            // The restart unloads all programs and clears matrix damage.
            Assert.Equal(0, pm.P.getCurrentDamage());
        }

        [Fact]
        public void PlayerMatrixAttackRollsTheProgramWithCybercombat()
        {
            Commlink link = new Commlink();
            link.Response = 4;
            link.System = 4;
            link.addProgram(program("Attack", 3, true));
            PersonaManager pm = persona(link), target = persona(new Commlink());
            pm.NPC = false;
            // The skill name goes through the same locale translation as program names, so the
            // dialog label is compared in locale strings.
            string cybercombat = Skill.translateEnglishSkillToLocale("Cybercombat");
            // Cybercombat rank 5 on Logic; the attack test adds it to the program's rank.
            pm.P.BaseCharacter.C.addSkill(new Skill(cybercombat, pm.P.BaseCharacter.C.getAttribute(Attribute.Type.LOG), 5));
            string test = null;
            Timer result = new Timer { Interval = 50 };          // closes the MessageBox with the attack's result
            // Closes every modal form other than the hits dialog, so the result message doesn't
            // block. ToList copies the list first, because closing a form changes OpenForms while
            // it is enumerated.
            result.Tick += delegate { foreach (Form d in Application.OpenForms.Cast<Form>().Where(x => x.Modal && !(x is AskForTestResult)).ToList()) d.Close(); };
            result.Start();
            try
            {
                whileModal<AskForTestResult>(() => pm.completeAttackOtherPersona(target), d =>
                {
                    // The label is read before the click, since the dialog closes on accept.
                    test = privateField<Label>(d, "labelTest").Text;
                    d.AcceptButton.PerformClick();
                });
            }
            finally { result.Stop(); }
            // The label starts with the program and its rank, then the skill and its rank: Attack
            // 3 as loaded above, Cybercombat 5 as added.
            Assert.StartsWith(link.findProgram(0).Name + " (3) + " + cybercombat + " (5)", test);
        }

        /// <summary>
        /// Builds count NPCs of the given rating and focus in the Security context. Each must-have
        /// name must match a Skill.AllSkills entry exactly, or First throws. The skill count is set
        /// one below the number of must-haves, so the last one cannot fit; with none, the dataset's
        /// own count stays.
        /// </summary>
        static List<Character> generate(int rating, NpcGeneratorData.FocusType focus, int count, params string[] mustHave)
        {
            NpcGeneratorData data = new NpcGeneratorData();
            data.Rating = rating;
            data.Context = NpcGeneratorData.ContextType.Security;
            data.Focus = focus;
            foreach (string name in mustHave)
                data.AddMustHaveSkill(Skill.AllSkills.First(s => s.Name == name));
            if (mustHave.Length > 0)
                data.SkillCount = mustHave.Length - 1;
            NpcGenerator gen = new NpcGenerator(data);
            // One generator serves all NPCs and is asked for each one in turn; the names are only
            // numbered labels.
            return Enumerable.Range(0, count).Select(i => gen.getNpcFromDataset("NPC " + i)).ToList();
        }

        static List<Skill> skills(Character c)
        {
            return Enumerable.Range(0, c.getNbOfSkills()).Select(i => c.getSkill(i)).ToList();
        }

        [Fact]
        public void GeneratorRatingFocusAndSkillCountRules()
        {
            Attribute.Type[] types = { Attribute.Type.BOD, Attribute.Type.AGI, Attribute.Type.REA, Attribute.Type.STR,
                                       Attribute.Type.CHA, Attribute.Type.INT, Attribute.Type.LOG, Attribute.Type.WIL };
            // Mean natural value of the eight attributes per character, averaged over the group.
            Func<List<Character>, double> attributes = g => g.Average(c => types.Average(t => c.getAttribute(t).NaturalValue));
            // Skill dice are the summed ranks of all a character's skills, averaged over the
            // group.
            Func<List<Character>, double> skillDice = g => g.Average(c => skills(c).Sum(s => s.Rank));
            List<Character> weak = generate(1, NpcGeneratorData.FocusType.Melee, 6);
            List<Character> elite = generate(6, NpcGeneratorData.FocusType.Melee, 6);
            // Six NPCs per group smooth out chance: rating 6 must beat rating 1 by more than one
            // attribute point on average and more than double its skill dice.
            Assert.True(attributes(elite) > attributes(weak) + 1);
            Assert.True(skillDice(elite) > 2 * skillDice(weak));

            // a hacker gets the hacking suite on his commlink, a guard without hacking skill doesn't
            string exploit = MatrixProgram.translateEnglishProgramToLocale("Exploit");
            Assert.All(generate(3, NpcGeneratorData.FocusType.Hacker, 3), c => Assert.NotNull(c.getCommlink(0).findProgram(exploit)));
            Assert.All(weak, c => Assert.Null(c.getCommlink(0).findProgram(exploit)));

            // must-have skills come first, but no more skills than the skill count
            Character limited = generate(3, NpcGeneratorData.FocusType.Melee, 1, "Dodge", "Perception", "Archery").Single();
            // With three must-haves and a skill count of 2, Archery is dropped and no other skill
            // is added; names are sorted so the order of generation doesn't matter.
            Assert.Equal(new[] { "Dodge", "Perception" }, skills(limited).Select(s => s.Name).OrderBy(n => n));

            // the Running Wild rulebook adds the critter contexts Mischief and Swarm
            Options.setRulebookActive(Options.Rulebook.RunningWild, true);
            // Only Swarm is checked; the rulebook is switched off in finally so other tests see
            // the default contexts.
            try { Assert.Contains(NpcGeneratorData.ContextType.Swarm, new NpcGeneratorData { Rating = 3 }.allowedContexts()); }
            finally { Options.setRulebookActive(Options.Rulebook.RunningWild, false); }
        }

        [Fact]
        public void RandomGeneratorBoundsAndIndependentInstances()
        {
            // Two instances made back to back must still differ; twenty draws in a million would
            // match only if both produced the same sequence.
            RandomGenerator a = new RandomGenerator(), b = new RandomGenerator();
            List<int> fromA = Enumerable.Range(0, 20).Select(i => a.UniformInt(0, 1000000)).ToList();
            List<int> fromB = Enumerable.Range(0, 20).Select(i => b.UniformInt(0, 1000000)).ToList();
            Assert.NotEqual(fromA, fromB);

            List<int> dice = Enumerable.Range(0, 600).Select(i => a.UniformInt(1, 7)).ToList();   // upper bound excluded
            // Distinct and sorted, the rolls must be exactly 1 to 6: each face appears at least
            // once in 600 rolls and nothing else occurs.
            Assert.Equal(Enumerable.Range(1, 6), dice.Distinct().OrderBy(d => d));
            // InRange is inclusive, so both bounds 2 and 3 pass.
            Assert.All(Enumerable.Range(0, 100).Select(i => a.UniformDeviate(2, 3)), d => Assert.InRange(d, 2.0, 3.0));
            List<double> normal = Enumerable.Range(0, 4000).Select(i => a.NormalDeviate()).ToList();
            double mean = normal.Average();
            // 4000 draws should give mean 0 and standard deviation 1; the mean's standard error is
            // about 1/sqrt(4000) ≈ 0.016, so ±0.1 leaves a wide margin.
            Assert.InRange(mean, -0.1, 0.1);
            Assert.InRange(Math.Sqrt(normal.Average(x => (x - mean) * (x - mean))), 0.9, 1.1);
        }

        [Fact]
        public void WizardStepsThroughItsPagesAndGeneratesTheGroup()
        {
            // The wizard is created only after a main window exists.
            if (Form1.getInstance() == null)
                new Form1();
            using (NewActorWizard wizard = new NewActorWizard())
            {
                Timer timer = new Timer();
                int ticks = 0;
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    // The navigation buttons are looked up by text on each tick, since their
                    // enabled states change from page to page.
                    List<Button> buttons = wizard.Controls.OfType<CristiPotlog.Controls.Wizard>().Single()
                        .Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<Button>()).ToList();
                    Button next = buttons.Single(x => x.Text.Contains("Next")), finish = buttons.Single(x => x.Text.Contains("Finish"));
                    // After 100 ticks, about five seconds at 50 ms, the wizard is closed, so a
                    // stuck page fails the OK assert instead of hanging the test.
                    if (++ticks > 100)
                        wizard.Close();
                    else if (next.Enabled)
                        next.PerformClick();                  // through rating, context, focus, ... to the last page
                    else if (finish.Enabled)
                        finish.PerformClick();
                };
                timer.Start();
                // ShowDialog blocks here while the timer clicks through the pages.
                DialogResult result = wizard.ShowDialog();
                timer.Stop();

                Assert.Equal(DialogResult.OK, result);
                Assert.NotEmpty(wizard.GeneratedCharacters);
                Assert.All(wizard.GeneratedCharacters, cm => Assert.True(cm.NPC));
                Assert.All(wizard.GeneratedCharacters, cm => Assert.False(cm.ContextMenu.InvokeRequired));   // its menu opens on Mono
            }
        }

        [Fact]
        public void CancelledWizardAddsNothingButKeepsSkipFirstPage()
        {
            Form1 f = mainWindow();
            int actors = f.getAllActors().Count;
            // The user's setting is saved so finally can restore it.
            bool skip = Options.SkipFirstPageOnNpcGenerator;
            try
            {
                Options.SkipFirstPageOnNpcGenerator = false;
                // Opens the wizard as the main window's menu does, ticks the skip box, then
                // cancels.
                whileModal<NewActorWizard>(() => privateField<ToolStripMenuItem>(f, "menuNpcWizard").PerformClick(), w =>
                {
                    privateField<CheckBox>(w, "checkSkipFirstPage").Checked = true;
                    w.Controls.OfType<CristiPotlog.Controls.Wizard>().Single().Controls.OfType<Panel>()
                        .SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "Cancel").PerformClick();
                });
                Assert.Equal(actors, f.getAllActors().Count);
                // Cancelling adds no actors, yet the ticked box is still stored in Options.
                Assert.True(Options.SkipFirstPageOnNpcGenerator);
            }
            finally
            {
                Options.SkipFirstPageOnNpcGenerator = skip;
            }
        }

        [Fact]
        public void MoreMustHaveSkillsThanTheSkillCountGiveTheWarning()
        {
            using (NewActorWizard wizard = new NewActorWizard())
            {
                // allowed is the dataset's skill count before any must-have is added.
                int allowed = privateField<NpcGeneratorData>(wizard, "dataset").SkillCount;
                ComboBox combo = privateField<ComboBox>(wizard, "comboSkillAddMustHave");
                Label count = privateField<Label>(wizard, "labelSkillsMustHaveCount");
                ErrorProvider warning = privateField<ErrorProvider>(wizard, "warningProvider");
                // Each selection adds that entry as a must-have; indexes 0 to allowed - 1 add
                // exactly allowed skills, which is still within the count.
                for (int i = 0; i < allowed; i++)
                    combo.SelectedIndex = i;
                Assert.Equal("", warning.GetError(count));
                // One more must-have than the count sets the warning on the count label.
                combo.SelectedIndex = allowed;
                Assert.NotEmpty(warning.GetError(count));                  // the code's own warning
            }
        }
    }
}
