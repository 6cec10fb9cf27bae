/*
 * Drives the dice window and the attack flow through the real forms, calling private handlers by
 * reflection and answering modal dialogs from a timer. character builds a fixed character (AGI 5,
 * INT 6, Edge 3, Pistols 4 on AGI) and adds it to the main window; pistol arms it with a 15-round
 * heavy pistol and, unless told otherwise, 20 rounds of ammunition. attack opens the attacker's
 * context menu, picks the target's entry and runs the click inside answering, which handles each
 * dialog once. roll presses the roll button and then drives the result timer by hand, so every
 * result line can be read at once. Expected lines are formatted from the same Messages resources
 * the windows use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ImageViewer;
using Squad_Manager;
using Squad_Manager.Actors;
using Squad_Manager.Equipment;
using Squad_Manager.UI;
using Xunit;
using static Tests.SquadManagerStart;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Tests
{
    // the dice window, tests from a character, a player's own roll and attacks, as Squad Manager joins them
    [Collection("SquadManager")]
    public class SquadManagerDiceTests
    {
        /// <summary>
        /// Covers private fields and handlers as well as public ones, since most controls reached
        /// here are private members of the forms.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// A fresh temp folder per run, so options and floor plans written here never meet files of
        /// an earlier run.
        /// </summary>
        static readonly string s_dir = Path.Combine(Path.GetTempPath(), "sm-dice-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Expected texts come from the program's own Messages resources, formatted with the same
        /// arguments the windows use.
        /// </summary>
        static readonly System.Resources.ResourceManager s_messages = new System.Resources.ResourceManager("Squad_Manager.UI.Messages", typeof(Form1).Assembly);
        static string M(string name) { return s_messages.GetString(name); }
        /// <summary>
        /// The skill name in the current locale, as the menus, skill list and pool texts show it.
        /// </summary>
        static readonly string Pistols = Skill.translateEnglishSkillToLocale("Pistols");

        static Form1 start() { return startForm1(Path.Combine(s_dir, "appdata")); }

        /// <summary>
        /// A wrong method name ends in a NullReferenceException; an exception thrown inside the
        /// method arrives wrapped in TargetInvocationException.
        /// </summary>
        static void call(object o, string method, params object[] args)
        {
            o.GetType().GetMethod(method, Any).Invoke(o, args);
        }

        /// <summary> Runs action while a timer answers each modal dialog it opens (once each); returns the dialogs' types. </summary>
        static List<string> answering(Action<Form> answer, Action action)
        {
            var seen = new List<Form>();
            // A Windows Forms timer ticks on the UI thread, and its ticks still arrive while a
            // dialog runs its own modal message loop inside action.
            var t = new Timer { Interval = 30 };
            t.Tick += delegate
            {
                // Takes the newest visible modal form not yet handled, so a dialog opened from
                // inside another is found first; seen keeps a form from being handled twice while
                // it closes.
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && !seen.Contains(x));
                if (open == null) return;
                seen.Add(open);
                if (open is AskForTestResult || open is AskForDistance || open is CustomOptionDialog || open is ModifierList)
                    answer(open);
                else
                    open.Close();                                       // the MessageBox with the attack's result
            };
            t.Start();
            // The timer is stopped and disposed even if action throws, so no later test gets its
            // dialogs answered by it.
            try { action(); } finally { t.Stop(); t.Dispose(); }
            // Type names in the order the dialogs appeared, compared by the tests with the
            // expected sequence.
            return seen.Select(x => x.GetType().Name).ToList();
        }

        static void answer(Form ask, int hits, bool glitch)
        {
            // Fills the result dialog as a player would: hits, glitch box, then OK.
            field<NumericUpDown>(ask, "numHits").Value = hits;
            field<CheckBox>(ask, "checkGlitch").Checked = glitch;
            call(ask, "buttonOK_Click", null, EventArgs.Empty);
        }

        static void answer(Form ask, Weapon.Range range)
        {
            // Ticks only the radio named after the range, e.g. radioSHORT for Weapon.Range.SHORT,
            // and clears the rest.
            foreach (RadioButton r in field<RadioButton[]>(ask, "radios"))
                r.Checked = r.Name == "radio" + range;
            call(ask, "buttonOK_Click", null, EventArgs.Empty);
        }

        /// <summary> Rolls the selected test and lets the result timer write every line. </summary>
        static List<string> roll(DiceTests dt)
        {
            // The roll starts resultDrawTimer, which writes one line per tick; calling the tick
            // handler until the timer turns itself off writes the whole result without waiting.
            call(dt, "buttonRoll_Click", null, EventArgs.Empty);
            while (field<Timer>(dt, "resultDrawTimer").Enabled)
                dt.resultDrawTimer_Tick(null, EventArgs.Empty);
            return field<ListBox>(dt, "listSuc").Items.Cast<object>().Select(o => o.ToString()).ToList();
        }

        static CharManager character(Form1 f, string name, bool npc)
        {
            Character c = new Character(name, Character.Race.NORM);
            // The values are distinct enough that each menu test's pool traces back to its
            // attributes, e.g. 6 and 1 are INT and CHA.
            var values = new Dictionary<Attribute.Type, int> { { Attribute.Type.BOD, 2 }, { Attribute.Type.AGI, 5 }, { Attribute.Type.REA, 3 },
                { Attribute.Type.STR, 3 }, { Attribute.Type.CHA, 1 }, { Attribute.Type.INT, 6 }, { Attribute.Type.LOG, 5 }, { Attribute.Type.WIL, 4 } };
            foreach (var v in values)
            {
                c.getAttribute(v.Key).setNaturalValue(v.Value);
                // Natural and augmented values are set alike, so a pool does not depend on which
                // of them a test reads.
                c.getAttribute(v.Key).setAugmentedValue(v.Value);
            }
            c.setEdge(3);
            // Pistols 4 on AGI 5 gives the 5 + 4 = 9 dice of the attack pool.
            c.addSkill(new Skill(Pistols, c.getAttribute(Attribute.Type.AGI), 4));
            // In these tests a false npc flag brings up dialogs for the character's rolls; the NPC
            // attackers below need none.
            CharManager m = new CharManager(c, npc);
            f.addActor(m);
            return m;
        }

        static Weapon pistol(Character c, int rounds = 20)
        {
            // 5 is the damage value used in the damage sums below; the three fire modes take 1, 3
            // and 10 rounds per attack.
            Weapon w = new Weapon("Predator", 5, -1, true, Weapon.WeaponType.HeavyPistol);
            w.setFireModes(Weapon.FireModeFlag.SemiAutomatic | Weapon.FireModeFlag.BurstFire | Weapon.FireModeFlag.FullAuto);
            w.AmmoSize = 15;
            c.addWeapon(w);
            c.activeWeapon = w;
            // With rounds 0 the character owns no ammunition and the weapon stays empty, which the
            // out-of-ammunition test relies on.
            if (rounds > 0)
            {
                Ammunition a = new Ammunition("Standard", Weapon.WeaponType.HeavyPistol, rounds);
                c.addAmmunition(a);
                // The ammunition is assigned before reload, which fills the 15-round magazine from
                // it.
                w.useAmmo(a);
                w.reload();
            }
            return w;
        }

        static ActorManagerMenuHelper menu(ActorManager am)
        {
            return field<ActorManagerMenuHelper>(am, "m_menuHelper");
        }

        /// <summary> "Angreifen" in the attacker's context menu, then the target's entry. </summary>
        static List<string> attack(CharManager attacker, CharManager target, Action<Form> answer)
        {
            ActorManagerMenuHelper h = menu(attacker);
            ToolStripMenuItem angreifen = field<ToolStripMenuItem>(h, "angreifenToolStripMenuItem");
            // The target entries are built when the dropdown opens, so the handler runs before the
            // items are searched.
            call(h, "angreifenToolStripMenuItem_DropDownOpening", angreifen, EventArgs.Empty);
            // Single fails the test if the target has no entry or two.
            ToolStripItem item = angreifen.DropDownItems.Cast<ToolStripItem>().Single(i => i.Tag == target);
            return answering(answer, () => call(h, "angreifen_Click", item, EventArgs.Empty));
        }

        static string status(Form1 f)
        {
            // Status updates can arrive as posted messages, so pending ones are processed before
            // the label is read.
            Application.DoEvents();
            return field<ToolStripStatusLabel>(f, "statusLabel").Text;
        }

        [Fact]
        public void DiceWindowFromTheMainWindowRollsEachTestLineByLineAndCopiesIt()
        {
            using (Form1 f = start())
            {
                // Clicking the menu opens the one dice window; openDiceTestWindow then hands back
                // that same window rather than a second.
                field<ToolStripMenuItem>(f, "menuDice").PerformClick();
                DiceTests dt = f.getOpenedDiceTestWindow();
                Assert.NotNull(dt);
                Assert.Same(dt, f.openDiceTestWindow());
                try
                {
                    // Attribute 4, skill 3, modifier -1 and threshold 2 give a pool of 4 + 3 - 1 =
                    // 6.
                    dt.prepareTest(4, 3, 0, -1, 2);
                    Assert.Equal(6, field<NumericUpDown>(dt, "numSucTotalPool").Value);
                    List<string> lines = roll(dt);
                    Assert.Equal(String.Format(M("_0_1_2_SuccessTest"), 4, 3, 2), lines[0]);
                    Assert.Contains(String.Format(M("WithATotalOf_0_Dice_1_"), 6, ""), lines);
                    // Every line after the results header is one die: six dice, six lines.
                    Assert.Equal(6, lines.Count - lines.IndexOf(M("HeadlineResults")) - 1);   // one line per die
                    NumericUpDown total = field<NumericUpDown>(dt, "numSucTotalPool");
                    total.Value = 50;                                        // more than the modifier can make up: it stops at +30
                    Assert.Equal(30, field<NumericUpDown>(dt, "numSucMod").Value);
                    field<NumericUpDown>(dt, "numSucAttr").Value = 5;          // and the total still follows the parts
                    Assert.Equal(5 + 3 + 30, total.Value);

                    // Opposed test: 4 + 3 = 7 own dice against 2 + 1 = 3, so after the header come
                    // 7 + 3 die lines and three more.
                    dt.prepareTest(4, 3, 0, 2, 1, 0, 0, 0);
                    lines = roll(dt);
                    Assert.Equal(String.Format(M("_0_1_Against_2_3_OpposedTest"), 4, 3, 2, 1), lines[0]);
                    Assert.Equal(7 + 3, lines.Count - lines.IndexOf(M("HeadlineResults")) - 3);

                    // An extended test with threshold 0 is refused with a single line.
                    dt.prepareTest(4, 3, 0, 0, 0, true);
                    Assert.Equal(new[] { M("ThresholdForExtendedTestGreaterThan0") }, roll(dt));
                    dt.prepareTest(4, 3, 0, 0, 6, true);                     // rush the job: half the time
                    // Two units of the third time entry per interval; the unit's text is read back
                    // for the expected lines.
                    field<NumericUpDown>(dt, "numExtTime").Value = 2;
                    field<ComboBox>(dt, "comboExtTime").SelectedIndex = 2;
                    string unit = field<ComboBox>(dt, "comboExtTime").Text;
                    lines = roll(dt);
                    Assert.Equal(String.Format(M("_0_1_2_3_4_ExtendedTest"), 4, 3, 6, 2, unit), lines[0]);
                    // The lines beyond the first three give the interval count the summary line
                    // must report.
                    int intervals = lines.Count - 3;
                    // The second line is success, a stop by glitch or a stop by critical glitch,
                    // depending on the dice.
                    Assert.Contains(lines[1], new[] { String.Format(M("SuccessAfter_0_1_"), intervals, unit), String.Format(M("StopAfter_0_1_DueTo_2_Glitch"), intervals, unit, ""),
                        String.Format(M("StopAfter_0_1_DueTo_2_Glitch"), intervals, unit, M("Critical_toGlitch_genitive") + " ") });
                    // Only the text before the second placeholder is compared, since the rest of
                    // the last interval line depends on the roll.
                    Assert.StartsWith(M("Interval_0_1_").Replace("{0}", intervals.ToString()).Split('{')[0], lines.Last());
                    dt.prepareTest(0, 0, 0, 0, 3, false);                    // no dice at all
                    // With zero dice the test stops before its first interval, reported as a plain
                    // glitch.
                    Assert.Equal(String.Format(M("StopAfter_0_1_DueTo_2_Glitch"), 0, unit, ""), roll(dt)[1]);

                    field<TabControl>(dt, "tabControl1").SelectedIndex = 3;    // free throw: 8 dice sorted, sum and average
                    field<NumericUpDown>(dt, "numFreeNum").Value = 8;
                    field<CheckBox>(dt, "checkFreeSort").Checked = true;
                    lines = roll(dt);
                    int[] dice = lines.Take(8).Select(int.Parse).ToArray();
                    // Order is checked against a sorted copy; every value must be a die face from
                    // 1 to 6.
                    Assert.Equal(dice.OrderBy(d => d), dice);
                    Assert.True(dice.All(d => d >= 1 && d <= 6));
                    Assert.Equal(String.Format(M("Sum_0_"), dice.Sum()), lines[8]);
                    // The average is the sum divided as a float, e.g. 28 / 8 = 3.5, formatted as
                    // the window does.
                    Assert.Equal(String.Format(M("Average_0_"), dice.Sum() / 8f), lines[9]);

                    dt.inZwischenablagekopierenToolStripMenuItem_Click(null, EventArgs.Empty);
                    // The copy ends every line with CRLF, the last one too.
                    Assert.Equal(String.Join("\r\n", lines) + "\r\n", Clipboard.GetText());
                }
                finally { dt.Close(); }
            }
        }

        [Fact]
        public void TestsFromTheContextMenuPrepareTheWindowSpendEdgeReportGlitchesAndTakeModifiers()
        {
            using (Form1 f = start())
            {
                CharManager anna = character(f, "Anna", false);
                anna.C.addDamage(3, 0);                                   // wounded: -1 on every test
                ActorManagerMenuHelper h = menu(anna);
                ToolStripMenuItem probe = field<ToolStripMenuItem>(h, "probeAblegenToolStripMenuItem");
                // Opening the dropdown builds the test entries clicked below.
                call(h, "probeAblegenToolStripMenuItem_DropDownOpening", probe, EventArgs.Empty);
                // Attribute and skill dice per entry, traced from character(): Pistols is AGI 5
                // and skill 4, the others pair two attributes, e.g. 3 and 2 are STR and BOD, 4 and
                // 1 are WIL and CHA.
                var expected = new Dictionary<string, int[]> { { Pistols, new[] { 5, 4 } }, { "probeSubErinnerung", new[] { 5, 4 } },
                    { "probeSubHeben", new[] { 3, 2 } }, { "probeSubMenschenkenntnis", new[] { 6, 1 } }, { "probeSubSelbstbeherrschung", new[] { 4, 1 } } };
                DiceTests dt = null;
                try
                {
                    foreach (var e in expected)
                    {
                        // The skill entry is found by its name, each fixed entry by the helper's
                        // private field of the same name.
                        ToolStripItem item = probe.DropDownItems.Cast<ToolStripItem>().Single(i => i.Name == e.Key || i == (object)(h.GetType().GetField(e.Key, Any)?.GetValue(h)));
                        item.PerformClick();
                        dt = f.getOpenedDiceTestWindow();
                        Assert.Same(anna, dt.getConnectedChar());
                        Assert.Equal(e.Value, new[] { (int)field<NumericUpDown>(dt, "numSucAttr").Value, (int)field<NumericUpDown>(dt, "numSucSkill").Value });
                        // Every test gets the wound's -1 as modifier and a threshold of 1.
                        Assert.Equal(new[] { -1, 1 }, new[] { (int)field<NumericUpDown>(dt, "numSucMod").Value, (int)field<NumericUpDown>(dt, "numSucTarget").Value });
                    }

                    // the Modifiers link: the ticked situation modifiers plus the character's own
                    List<string> opened = answering(m =>
                    {
                        CheckedListBox list = field<CheckedListBox>(m, "listModifiers");
                        // Ticks the -4 situation modifier and adds 1 of other modifiers; with the
                        // wound's -1 the sum is -4 + 1 - 1 = -4.
                        list.SetItemChecked(list.Items.Cast<ModifierList.Modifier>().ToList().FindIndex(x => x.Value == -4), true);
                        field<NumericUpDown>(m, "numOther").Value = 1;
                        m.DialogResult = DialogResult.OK;
                    }, () => dt.linkModifiers_LinkClicked(null, null));
                    Assert.Equal(new[] { "ModifierList" }, opened);
                    Assert.Equal(-4, (int)field<NumericUpDown>(dt, "numSucMod").Value);

                    // edge of the attached character: spent once, then glitches are reported to it
                    field<CheckBox>(dt, "checkSucEdge").Checked = true;
                    // Edge adds its 3 dice to the last menu test: 4 + 1 - 4 + 3 = 4, and the line
                    // carries the edge note.
                    Assert.Contains(String.Format(M("WithATotalOf_0_Dice_1_"), 4 + 1 - 4 + 3, M("AndEdge")), roll(dt));
                    // Edge falls from 3 to 2 and the box clears, so the next roll spends none.
                    Assert.Equal(2, anna.C.getRemainingEdge());
                    Assert.False(field<CheckBox>(dt, "checkSucEdge").Checked);
                    var glitches = new List<string>();
                    anna.OnActorGlitched += (am, critical, hint) => glitches.Add(hint);
                    dt.prepareTest(1, 1, 0, 0, 0);
                    // Two dice glitch often, so up to 300 rolls make a report all but certain
                    // while the loop ends at the first one.
                    for (int i = 0; i < 300 && glitches.Count == 0; i++)
                        call(dt, "buttonRoll_Click", null, EventArgs.Empty);
                    // The hint still names Willpower and Charisma, the attributes of the last menu
                    // test, though prepareTest set plain numbers.
                    Assert.Equal(new[] { "attribute test Willpower Charisma" }, glitches);
                    Assert.Equal(2, anna.C.getRemainingEdge());

                    dt.Close();                                           // the skill test from the character sheet
                    anna.showCharacterSheet();
                    CharacterSheet sheet = field<CharacterSheet>(anna, "m_sheet");
                    // Selects the Pistols row so the sheet's test command takes that skill.
                    field<ListView>(sheet, "listSkills").Items.Cast<ListViewItem>().Single(i => ((Skill)i.Tag).getName() == Pistols).Selected = true;
                    call(sheet, "probeAblegenToolStripMenuItem_Click", null, EventArgs.Empty);
                    dt = f.getOpenedDiceTestWindow();
                    Assert.Equal(new[] { 5, 4 }, new[] { (int)field<NumericUpDown>(dt, "numSucAttr").Value, (int)field<NumericUpDown>(dt, "numSucSkill").Value });
                    sheet.Close();

                    f.removeActor(anna);                                  // removed: the window lets the character go
                    Assert.Null(dt.getConnectedChar());
                }
                finally { if (dt != null) dt.Close(); }
            }
        }

        [Fact]
        public void PlayerCharacterAttacksAndAnswersItsOwnRollsDodgeAndResistance()
        {
            using (Form1 f = start())
            {
                CharManager anna = character(f, "Anna", false), bruno = character(f, "Bruno", false);
                Weapon w = pistol(anna.C);
                var glitches = new List<string>();
                // Glitches reported for the attacker are logged with their hint and a critical
                // mark.
                anna.OnActorGlitched += (am, critical, hint) => glitches.Add(hint + (critical ? " critical" : ""));
                var asked = new List<string>();
                var hits = new Queue<int>(new[] { 4, 1, 2 });             // attack, dodge, damage resistance
                string pool = null;
                List<string> opened = attack(anna, bruno, d =>
                {
                    // The player is asked for the distance first; short range is chosen.
                    if (d is AskForDistance) { answer(d, Weapon.Range.SHORT); return; }
                    asked.Add(field<Label>(d, "labelCharName").Text);
                    // The first roll dialog is the attacker's; its test text shows the pool, and
                    // it alone is answered with a glitch.
                    if (asked.Count == 1) pool = field<Label>(d, "labelTest").Text;
                    answer(d, hits.Dequeue(), asked.Count == 1);
                });
                // Distance, Anna's attack roll, then Bruno's dodge and damage resistance; anything
                // after is the result box.
                Assert.Equal(new[] { "AskForDistance", "AskForTestResult", "AskForTestResult", "AskForTestResult" }, opened.Take(4));
                Assert.Equal(new[] { "Anna", "Bruno", "Bruno" }, asked);
                Assert.EndsWith(Pistols + " (4) +0\r\n= 9 Würfel", pool);      // the weapon's skill: AGI 5 + Pistols 4
                Assert.Equal(5 + (4 - 1) - 2, bruno.C.getCurrentDamage(false)); // DV + net hits - resistance
                // The status joins the attack fragment and the damage fragment with 6 points.
                Assert.Equal(String.Format(M("AttackFragment_0_attacked_1_with_2_") + M("AttackFragment_AndInflicted_3_PointsOfDamage"), "Anna", "Bruno", "Predator", 6), status(f));
                Assert.Equal(new[] { "attack" }, glitches);
                // A single shot uses one of the 15 loaded rounds.
                Assert.Equal(14, w.RemainingAmmo);

                // burst: 3 rounds, +2 DV; full auto: 10 rounds; no hits and a glitch: critical, missed
                w.CurrentFireMode = Weapon.FireModeFlag.BurstFire;
                // 1 hit, no dodge, no resistance: 5 + 2 for the burst + 1 net hit = 8 more, 14 in
                // all; damage past the track counts as overflow, hence the sum.
                hits = new Queue<int>(new[] { 1, 0, 0 });
                attack(anna, bruno, d => { if (d is AskForDistance) answer(d, Weapon.Range.SHORT); else answer(d, hits.Dequeue(), false); });
                Assert.Equal(6 + 5 + 2 + 1, bruno.C.getCurrentDamage(false) + bruno.C.getCurrentOverflow());
                // 14 - 3 = 11 after the burst; full auto then takes 10, leaving 1.
                Assert.Equal(11, w.RemainingAmmo);
                w.CurrentFireMode = Weapon.FireModeFlag.FullAuto;
                // Every dialog gets no hits and a glitch; zero hits with a glitch makes it
                // critical and the attack misses.
                attack(anna, bruno, d => { if (d is AskForDistance) answer(d, Weapon.Range.MEDIUM); else answer(d, 0, true); });
                Assert.Equal(1, w.RemainingAmmo);
                Assert.Equal("attack critical", glitches.Last());
                Assert.EndsWith(M("AttackFragment_ButMissed"), status(f));
            }
        }

        [Fact]
        public void RangeFromMarkersOnACalibratedMapTooFarAndBelowMinimumDistance()
        {
            using (Form1 f = start())
            {
                string plan = Path.Combine(Directory.CreateDirectory(s_dir).FullName, "plan.png");
                // A blank 200 x 100 picture is enough as a floor plan.
                using (Bitmap b = new Bitmap(200, 100)) b.Save(plan);
                Assert.True(f.loadFloorplan(plan));
                f.getMasterLayout().CalibrationData = 1.0;               // one pixel per metre
                // Both are NPCs and the callbacks below are empty, so any asking dialog would stay
                // open; none is expected.
                CharManager anna = character(f, "Anna", true), bruno = character(f, "Bruno", true);
                Weapon w = pistol(anna.C);
                anna.setMarker(new Marker(Marker.Style.Circle) { Coord = new Point(10, 50) });
                // Markers 20 pixels apart at one pixel per metre are 20 m apart.
                bruno.setMarker(new Marker(Marker.Style.Circle) { Coord = new Point(30, 50) });

                List<string> opened = attack(anna, bruno, d => { });       // 20 m: in range, nobody is asked
                // With both markers on a calibrated map the range comes from the map and no
                // distance dialog opens.
                Assert.DoesNotContain("AskForDistance", opened);
                Assert.StartsWith(String.Format(M("AttackFragment_0_attacked_1_with_2_"), "Anna", "Bruno", "Predator"), status(f));
                Assert.Equal(14, w.RemainingAmmo);

                bruno.getMarker().Coord = new Point(190, 50);              // 180 m: too far, no round is fired
                attack(anna, bruno, d => { });
                Assert.Equal(String.Format(M("AttackFragment_0_attacked_1_with_2_") + M("AttackFragment_But_1_WasTooFarAwayForTheWeapon"), "Anna", "Bruno", "Predator"), status(f));
                // Too far: the magazine keeps its 14 rounds.
                Assert.Equal(14, w.RemainingAmmo);

                Weapon launcher = new Weapon("Werfer", 10, -2, true, Weapon.WeaponType.GrenadeLauncher);
                anna.C.addWeapon(launcher);
                anna.C.activeWeapon = launcher;
                // Six grenades are loaded into the launcher.
                launcher.useAmmo(new Ammunition("Granaten", Weapon.WeaponType.GrenadeLauncher, 6));
                launcher.reload();
                bruno.getMarker().Coord = new Point(13, 50);               // 3 m: below the launcher's minimum
                attack(anna, bruno, d => { });
                Assert.EndsWith(M("AttackFragment_ButWasBelowMinimumDistance"), status(f));
                // Below the minimum distance nothing is fired either.
                Assert.Equal(6, launcher.RemainingAmmo);
            }
        }

        [Fact]
        public void OutOfAmmunitionAndTheCurrentWeaponsMenu()
        {
            using (Form1 f = start())
            {
                CharManager anna = character(f, "Anna", true), bruno = character(f, "Bruno", true);
                // No ammunition at all, so the first attack meets the out-of-ammo choice.
                Weapon w = pistol(anna.C, 0);
                // Builds a dialog answer: the distance dialog gets an unreachable range, the
                // option dialog the button with the given text.
                Func<string, Action<Form>> choose = text => d =>
                {
                    if (d is AskForDistance) { answer(d, Weapon.Range.UNREACHABLE); return; }
                    Button b = d.Controls.OfType<Button>().Single(x => x.Text == text);
                    // optionSelected gets the button as sender, as its Click would pass it.
                    call(d, "optionSelected", b, EventArgs.Empty);
                };
                List<string> opened = attack(anna, bruno, choose(M("AbortAttack")));
                // The option dialog opens before anything else; aborting leaves only the
                // out-of-ammo status.
                Assert.Equal("CustomOptionDialog", opened[0]);
                Assert.Equal(String.Format(M("AttackFragment_0_TriedToAttack_1_With_2_ButWasOutOfAmmo"), "Anna", "Bruno", "Predator"), status(f));
                attack(anna, bruno, choose(M("CreateAndLoadANewMagazineOfAmmoPriorToTheAttack")));
                Assert.Equal(15, w.RemainingAmmo);                         // a new magazine loaded; too far, so no round fired
                // The new magazine is the character's first ammunition entry.
                Assert.Same(anna.C.getAmmunition(0), w.ammoInUse());

                // the weapon's submenu: shoot in each fire mode, suppressive fire, reload, other ammunition and fire mode
                Ammunition ex = new Ammunition("Explosiv", Weapon.WeaponType.HeavyPistol, 40);
                anna.C.addAmmunition(ex);
                ActorManagerMenuHelper h = menu(anna);
                ToolStripMenuItem weapon = field<ToolStripMenuItem>(h, "aktuelleWaffeToolStripMenuItem");
                // The submenu is rebuilt on each opening, so every lookup opens it again and finds
                // the entry by text or by name.
                Func<string, ToolStripItem> entry = text =>
                {
                    call(h, "aktuelleWaffeToolStripMenuItem_DropDownOpening", weapon, EventArgs.Empty);
                    return weapon.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == text || i.Name == text);
                };
                // Suppressive fire is unavailable in semi-automatic mode.
                Assert.False(entry("sperrfeuerToolStripMenuItem").Enabled);
                Assert.Equal("Schießen (" + M("FireMode_SA") + ")", entry("schießen0ToolStripMenuItem").Text);   // the current fire mode
                // Picking other ammunition swaps it in with a full magazine of 15.
                entry("Explosiv").PerformClick();
                Assert.Same(ex, w.ammoInUse());
                Assert.Equal(15, w.RemainingAmmo);
                // Single shot 15 - 1 = 14, burst 14 - 3 = 11, full auto 11 - 10 = 1; the first
                // step keeps the current semi-automatic mode.
                foreach (var step in new[] { Tuple.Create("Halbautomatischer Modus", 14), Tuple.Create("Salvenmodus", 11), Tuple.Create("Vollautomatischer Modus", 1) })
                {
                    if (step.Item1 != "Halbautomatischer Modus") entry(step.Item1).PerformClick();
                    entry("schießen0ToolStripMenuItem").PerformClick();
                    Assert.Equal(step.Item2, w.RemainingAmmo);
                }
                Assert.True(entry("sperrfeuerToolStripMenuItem").Enabled);   // only in full auto
                entry("nachladenToolStripMenuItem").PerformClick();
                // Reloading refills the magazine to 15.
                Assert.Equal(15, w.RemainingAmmo);
                entry("sperrfeuerToolStripMenuItem").PerformClick();        // suppressive fire: 20 rounds, only 15 loaded
                // Suppressive fire wants 20 rounds, fires the 15 loaded and empties the magazine.
                Assert.Equal(0, w.RemainingAmmo);
                // The expected 11 is 40 less the rounds fired: 1, 3, 10 and 15.
                Assert.Equal(40 - 1 - 3 - 10 - 15, ex.Amount);
            }
        }
    }
}
