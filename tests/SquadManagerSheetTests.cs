/*
 * Checks character sheet rules and the sheet's windows. The first tests work on Character, Weapon,
 * Ammunition and CharManager directly, with no window open. The later ones start Form1, open a
 * CharacterSheet as the main window does, and invoke its private handlers by name. Modal dialogs
 * are answered by a one-shot timer that must be armed before the click that opens them, because
 * that click blocks until the dialog closes. HouseRules settings are global, so any test that
 * turns one on turns it off again in a finally block. Characters are checked after saving by
 * exporting them to a file and reading them back.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Squad_Manager;
using Squad_Manager.Actors;
using Squad_Manager.Equipment;
using Squad_Manager.General;
using Squad_Manager.UI;
using Xunit;
using static Tests.SquadManagerStart;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Tests
{
    // character sheet rules of issues 5-6: condition monitor, armor, ammunition, damage resistance, attack limits
    [Collection("SquadManager")]
    public class SquadManagerSheetTests
    {
        /// <summary>
        /// Natural and augmented values are set alike, so every value derived from Body or
        /// Willpower uses exactly the number given.
        /// </summary>
        static Character character(int body, int willpower)
        {
            Character c = new Character("Tester", Character.Race.NORM);
            foreach (var a in new[] { Tuple.Create(Attribute.Type.BOD, body), Tuple.Create(Attribute.Type.WIL, willpower) })
            {
                c.getAttribute(a.Item1).setNaturalValue(a.Item2);
                c.getAttribute(a.Item1).setAugmentedValue(a.Item2);
            }
            return c;
        }

        /// <summary>
        /// Raises the control's protected OnMouseClick as a single left click at (x, y), without
        /// real mouse input.
        /// </summary>
        static void click(Control bar, int x, int y)
        {
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(bar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void ConditionMonitorSizeOverflowAndBars()
        {
            Character c = character(4, 3);
            // Body 4 gives 8 + 4/2 = 10 boxes.
            Assert.Equal(10, c.getDamageBoxes(false));     // 8 + Body/2
            // Willpower 3 gives 8 + 2 = 10 boxes, because half of 3 rounds up.
            Assert.Equal(10, c.getDamageBoxes(true));      // 8 + Willpower/2 rounded up
            // The first argument is physical and the second stun. 12 stun on a 10-box track leaves
            // 10 stun and carries 2 into physical.
            c.addDamage(0, 12);                             // stun beyond its track becomes physical
            Assert.Equal(new[] { 2, 10 }, new[] { c.getCurrentDamage(false), c.getCurrentDamage(true) });
            Assert.True(c.isUnconscious());
            // Physical goes from 2 + 9 = 11 to a full 10 boxes, with 1 box of overflow.
            c.addDamage(9, 0);                              // physical beyond its track overflows
            Assert.Equal(10, c.getCurrentDamage(false));
            Assert.Equal(1, c.getCurrentOverflow());
            Assert.False(c.isDead());
            // Overflow of 1 + 4 = 5 exceeds Body 4. Equal to Body would not yet count as dead.
            c.addDamage(4, 0);                              // more overflow than Body: dead
            Assert.True(c.isDead());

            // the monitor's bars: rows of 3 boxes by the track's size; a click sets the damage, a click on the last box takes it back
            var bar = new DamageBar.DamageBarControl();
            int reported = -1;
            bar.OnDamageChange += d => reported = d;
            bar.setBoxes(c.getDamageBoxes(false), false);
            // 10 boxes in rows of 3 make 4 rows of 33 pixels, plus 1 for the closing line.
            Assert.Equal(4 * 33 + 1, bar.Height);
            // With 33-pixel cells, x 40 falls in column 1 and y 70 in row 2, which is box 2·3 + 1
            // + 1 = 8.
            click(bar, 40, 70);                             // 2nd column, 3rd row: box 8
            Assert.Equal(8, bar.getDamage());
            Assert.Equal(8, reported);
            // A second click on the box that is currently the last one lowers the damage by one,
            // to 7.
            click(bar, 40, 70);
            Assert.Equal(7, bar.getDamage());
            // x 70 gives column 2 and y 110 gives row 3, which is box 12. That is past the 10-box
            // track, so nothing changes.
            click(bar, 70, 110);                            // box 12 is beyond the track
            Assert.Equal(7, bar.getDamage());

            var overflow = new DamageOverflowBar.DamageOverflowBarControl();
            // The overflow bar has one box per point of Body, here 4 boxes in a single row of 4·33
            // + 1 by 34 pixels.
            overflow.setBoxes(c.getAttributeValue(Attribute.Type.BOD));
            Assert.Equal(new System.Drawing.Size(4 * 33 + 1, 34), overflow.Size);
            // x 70 falls in column 2, the third box, so the overflow becomes 3.
            click(overflow, 70, 10);
            Assert.Equal(3, overflow.getOverflow());
        }

        [Fact]
        public void ArmorValuesAndEncumbrance()
        {
            Character c = character(3, 3);
            c.addArmor(new Armor("Panzerjacke", 8, 6) { IsActive = true });
            c.addArmor(new Armor("Panzerweste", 6, 4) { IsActive = true });               // not additive: only the best counts
            c.addArmor(new Armor("Helm", 1, 2) { IsActive = true, IsAdditive = true });    // additive
            c.addArmor(new Armor("Mantel", 9, 9));                                         // not worn
            // The better of the two non-additive armors (8/6) plus the additive one (1/2) gives 9
            // ballistic and 8 impact. The armor that is not worn counts for nothing.
            Assert.Equal(9, c.getCurrentTotalBallistic());
            Assert.Equal(8, c.getCurrentTotalImpact());
            // worn armor above twice Body: -1 per 2 points on AGI and REA, not on other tests
            Assert.Equal(-8, c.getEncumbranceModifier());
            Assert.Equal(-8, c.getTotalModifiers(Attribute.Type.AGI));
            // Encumbrance lowers agility, but a logic test keeps no modifier.
            Assert.Equal(0, c.getTotalModifiers(Attribute.Type.LOG));
            Assert.Equal(-2, Character.getHypotheticalEncumbranceModifier(3, 12, 4, true));  // tailor made: three times Body
        }

        [Fact]
        public void AmmunitionIsSharedBetweenWeaponsAndSavedWithTheCharacter()
        {
            Character c = character(4, 3);
            Weapon a = new Weapon("Predator", 5, -1, true, Weapon.WeaponType.HeavyPistol);
            Weapon b = new Weapon("Ares", 5, -1, true, Weapon.WeaponType.HeavyPistol);
            c.addWeapon(a);
            c.addWeapon(b);
            // Rounds of this stack add 1 to DV and 2 to AP. ChangedPhysicalDamage false turns the
            // weapon's damage to stun.
            Ammunition gel = new Ammunition("Gel", Weapon.WeaponType.HeavyPistol, 14, 1, 2, Weapon.DamageType.Bullets) { ChangedPhysicalDamage = false };
            c.addAmmunition(gel);
            int changes = 0;
            gel.OnAmountChanged += (s, n) => changes++;

            // Reloading fills both magazines to 10 from a stack of 14, which shows that rounds
            // leave the stack only when fired.
            a.useAmmo(gel); a.reload();
            b.useAmmo(gel); b.reload();
            Assert.Equal(new[] { 10, 10 }, new[] { a.RemainingAmmo, b.RemainingAmmo });
            Assert.Equal(new[] { 6, 1 }, new[] { a.DV, a.AP });                  // the ammunition changes DV and AP
            Assert.False(a.IsPhysical);                                          // ... and makes it stun
            // Firing 10 rounds takes the stack from 14 to 4. The other weapon's loaded count then
            // drops to those 4.
            Assert.Equal(10, a.shoot(10));
            Assert.Equal(4, gel.Amount);
            Assert.Equal(4, b.RemainingAmmo);                                    // the other weapon can't hold more than the stack has left
            Assert.True(a.reload());
            Assert.Equal(4, a.RemainingAmmo);
            // The burst fires the 4 rounds that are left and empties the stack, so the first
            // weapon's count also becomes 0.
            Assert.Equal(4, b.shoot(Weapon.AttackMode.WideLongBurst));
            Assert.Equal(0, gel.Amount);
            Assert.Equal(0, a.RemainingAmmo);
            Assert.False(a.reload());                                            // out of ammunition
            Assert.Equal(0, a.shoot(Weapon.AttackMode.SingleShot));
            Assert.True(changes >= 2);
            // With DvIsFixed, the weapon's DV becomes the ammunition's 8 instead of 5 plus a
            // modifier.
            Ammunition fixedDv = new Ammunition("Spezial", Weapon.WeaponType.HeavyPistol, 10, 8, 0, Weapon.DamageType.Bullets) { DvIsFixed = true };
            b.useAmmo(fixedDv);
            Assert.Equal(8, b.DV);

            // saved with the character and read back: same stack loaded in the weapons, damage type and changes kept
            Ammunition flechette = new Ammunition("Flechette", Weapon.WeaponType.HeavyPistol, 20, 2, 5, Weapon.DamageType.FlechetteOnly) { ChangedPhysicalDamage = true, Comment = "x" };
            c.addAmmunition(flechette);
            a.useAmmo(flechette); a.reload();
            b.useAmmo(flechette); b.reload();
            // The character is written into an in-memory XML document under the namespace that the
            // reader expects, then read back from position 0.
            var stream = new MemoryStream();
            var w = new XmlTextWriter(stream, Encoding.UTF8);
            w.WriteStartDocument(true);
            w.WriteStartElement("Shadowrun", "http://www.squadmanager.example/sr/characters.xsd");
            new CharManager(c, true).exportActorToFile(w, "http://www.squadmanager.example/sr/characters.xsd");
            w.WriteEndDocument();
            w.Flush();
            stream.Position = 0;
            Character back = new CharManager(stream, true, true).C;
            Assert.NotNull(back);
            // Index 1 is the second stack added, the one written last in this test.
            Ammunition loaded = back.getAmmunition(1);
            Assert.Equal(Weapon.DamageType.FlechetteOnly, loaded.DamageType);
            Assert.Equal(new object[] { "Flechette", 20, 2, 5, true, "x" }, new object[] { loaded.Name, loaded.Amount, loaded.DvMod, loaded.ApMod, loaded.ChangedPhysicalDamage, loaded.Comment });
            // After reading, both weapons point at one shared stack object, not at separate
            // copies.
            Assert.Same(loaded, back.getWeapon(0).ammoInUse());
            Assert.Same(loaded, back.getWeapon(1).ammoInUse());
            Assert.Equal(2, loaded.getAllWeaponsUsingThis().Count);

            // Removing a stack unloads every weapon that used it and sets its loaded count to 0.
            back.removeAmmunition(loaded);                                       // removed: the weapons are unloaded
            Assert.Null(back.getWeapon(0).ammoInUse());
            Assert.Equal(0, back.getWeapon(1).RemainingAmmo);
        }

        [Fact]
        public void DamageResistanceWithArmorAndAP()
        {
            // With this rule, armor stands in for the resistance hits, so the results below
            // involve no dice.
            HouseRules.setInEffect(HouseRules.Rules.SubtractArmorFromDamage, true);   // armor stands for the resistance hits: no dice
            try
            {
                Character c = character(4, 3);
                c.addArmor(new Armor("Panzerjacke", 8, 6) { IsActive = true, ChemicalProtection = 2 });
                CharManager m = new CharManager(c, true);
                int knockDowns = 0;
                m.OnKnockDown += () => knockDowns++;

                // The arguments are DV, AP, net hits and stun. With 0 hits the attack missed,
                // which gives -1.
                Assert.Equal(-1, m.takeDamage(6, 0, 0, false, Weapon.DamageType.Bullets, false, false, false));  // missed
                Assert.Equal(0, m.takeDamage(4, 0, 1, false, Weapon.DamageType.Bullets, false, false, false));   // 5 against 8
                // DV 6 plus 3 hits makes 9. Ballistic 8 with AP -2 leaves 6, so 3 boxes remain.
                Assert.Equal(3, m.takeDamage(6, -2, 3, false, Weapon.DamageType.Bullets, false, false, false));  // 9 against 8-2
                Assert.Equal(3, c.getCurrentDamage(false));
                Assert.Equal(0, knockDowns);
                // Stun uses impact instead: 9 against 6 - 2 = 4 gives 5 boxes.
                Assert.Equal(5, m.takeDamage(6, -2, 3, true, Weapon.DamageType.Bullets, false, false, false));   // stun: impact 6-2
                Assert.Equal(5, c.getCurrentDamage(true));
                // 5 boxes are at least Body 4, which triggers one knockdown.
                Assert.Equal(1, knockDowns);                                                                    // at least Body boxes
                // 6 + 1 = 7 against half of impact 6 plus protection 2, so 7 - 5 = 2.
                Assert.Equal(2, m.takeDamage(6, -4, 1, false, Weapon.DamageType.Chemical, false, false, false)); // half impact + protection, no AP

                Weapon pistol = new Weapon("Predator", 5, -1, true, Weapon.WeaponType.HeavyPistol);
                pistol.useAmmo(new Ammunition("APDS", Weapon.WeaponType.HeavyPistol, 10, 0, -4, Weapon.DamageType.Bullets));
                // The pistol's DV 5 plus 2 hits makes 7. AP -1 - 4 = -5 against ballistic 8 leaves
                // 3, so 4 boxes remain.
                Assert.Equal(4, m.takeDamage(pistol, 2, false, false, false));                                 // 7 against 8-5
            }
            finally
            {
                HouseRules.setInEffect(HouseRules.Rules.SubtractArmorFromDamage, false);
            }
        }

        // ---- the jobs from Squad Manager's start: the sheet as CharManager opens it, its dialogs answered
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// Computed once for the whole class. The GUID keeps separate runs apart.
        /// </summary>
        static readonly string s_dir = Path.Combine(Path.GetTempPath(), "sm-sheet-" + Guid.NewGuid().ToString("N"));

        static Form1 start() { return startForm1(Path.Combine(s_dir, "appdata")); }

        static object call(object o, string name, params object[] args)
        {
            // Looks the method up by name alone. An overloaded name would make GetMethod throw
            // AmbiguousMatchException.
            return o.GetType().GetMethod(name, Any).Invoke(o, args);
        }

        /// <summary> Opens the sheet of a new character as a double-click on its box does. </summary>
        static CharacterSheet sheetOf(Form1 f, CharManager m)
        {
            // The actor is added to the main window before its sheet is opened. The sheet itself
            // is then read from the manager's private field.
            f.addActor(m);
            m.showCharacterSheet();
            Application.DoEvents();
            return field<CharacterSheet>(m, "m_sheet");
        }

        /// <summary> Answers the next (modal) window that matches, as the user would. </summary>
        static void answer(Func<Form, bool> match, Action<Form> act)
        {
            // Checks the open forms every 50 ms. The timer is stopped and disposed before acting,
            // so it answers exactly one window and cannot act again while that window closes.
            var t = new System.Windows.Forms.Timer { Interval = 50 };
            t.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                    if (match(open)) { t.Stop(); t.Dispose(); act(open); break; }
            };
            t.Start();
        }

        static void answer<T>(Action<T> act) where T : Form
        {
            // Sets the fields and then runs the dialog's own OK handler. If the action sets
            // DialogResult to Cancel instead, the handler is skipped and the modal dialog closes
            // on that result.
            answer(x => x is T, x => { act((T)x); if (x.DialogResult != DialogResult.Cancel) call(x, "buttonOK_Click", null, EventArgs.Empty); });
        }

        /// <summary> Mono's own file and colour dialogs: types the file name (if any) and presses the accepting button. </summary>
        static void answerSystemDialog(string file)
        {
            // Matches the toolkit's own dialogs, whose types come from the Windows Forms assembly,
            // not from the application's forms. The file name goes into the visible combo box, and
            // then the first button with an accepting caption is pressed, mnemonic spellings
            // included.
            answer(x => x.GetType().Assembly == typeof(Form).Assembly, x =>
            {
                foreach (Control c in all(x))
                    if (file != null && c is ComboBox && c.Visible) c.Text = file;
                foreach (Control c in all(x))
                    if (c is Button && (c.Text == "OK" || c.Text == "Open" || c.Text == "Save" || c.Text == "&Open" || c.Text == "&Save")) { ((Button)c).PerformClick(); return; }
            });
        }

        static System.Collections.Generic.IEnumerable<Control> all(Control root)
        {
            // Depth-first: each control comes before its children.
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in all(c)) yield return d;
            }
        }

        static CharManager reload(CharManager m)
        {
            // A fresh file for every call, so reloads in one test do not overwrite each other.
            string file = Path.Combine(Directory.CreateDirectory(s_dir).FullName, Guid.NewGuid().ToString("N") + ".xml");
            m.exportActorToFile(file);
            return new CharManager(file, false, true);
        }

        [Fact]
        public void SheetEditsAttributesEdgeMagicDescriptionNameAndNpcValues()
        {
            using (Form1 f = start())
            {
                CharManager m = new CharManager(character(2, 3), true);
                CharacterSheet s = sheetOf(f, m);
                TextBox kon = field<TextBox>(s, "textKon");
                // The picker is added to the sheet's own controls, so it is looked up there.
                call(s, "attributeClicked", kon, EventArgs.Empty);                       // the picker pops up under the value
                AttributePicker picker = null;
                foreach (Control c in s.Controls) if (c is AttributePicker) picker = (AttributePicker)c;
                foreach (Button b in field<Button[]>(picker, "naturalButtons")) if ((int)b.Tag == 4) b.PerformClick();
                field<Button>(picker, "buttonOK").PerformClick();
                // Confirming the picker removes it from the sheet.
                Assert.DoesNotContain(picker, s.Controls.Cast());
                Assert.Equal("4/4", kon.Text);
                // Body 4 gives 8 + 2 = 10 physical boxes.
                Assert.Equal(10, m.C.getDamageBoxes(false));                               // the condition monitor follows Body
                call(s, "attributeKeyDown", field<TextBox>(s, "textRea"), new KeyEventArgs(Keys.Up));
                Assert.Equal(2, m.C.getAttribute(Attribute.Type.REA).NaturalValue);
                // Initiative shows REA 2 plus intuition as 3, so intuition is 1.
                Assert.Equal("3/3", field<TextBox>(s, "textIni").Text);                  // initiative = REA + INT

                TextBox edge = field<TextBox>(s, "textEdge");
                // Sets Edge to 3, fills it up, spends one point and burns one. Burning lowers the
                // rating as well, giving 2 and 1 remaining.
                call(s, "singleValueClicked", edge, EventArgs.Empty);
                foreach (Control c in s.Controls)
                    if (c is AttributePicker) foreach (Button b in field<Button[]>(c, "valueButtons")) if ((int)b.Tag == 3) { b.PerformClick(); break; }
                field<ToolStripMenuItem>(s, "edgeKomplettAuffüllenToolStripMenuItem").PerformClick();
                field<ToolStripMenuItem>(s, "edgepunktAusgebenToolStripMenuItem").PerformClick();
                field<ToolStripMenuItem>(s, "edgepunktVerheizenToolStripMenuItem").PerformClick();
                Assert.Equal(new[] { "2", "1" }, new[] { edge.Text, field<TextBox>(s, "textCurEdge").Text });
                field<ToolStripMenuItem>(s, "einenEdgepunktAuffüllenToolStripMenuItem").PerformClick();
                Assert.Equal(2, m.C.getRemainingEdge());

                call(s, "singleValueKeyDown", field<TextBox>(s, "textMag"), new KeyEventArgs(Keys.Return));   // a mundane's "-": the awakening menu
                ContextMenuStrip awakening = field<ContextMenuStrip>(s, "contextMagicAttribute");
                Assert.True(awakening.Visible);
                awakening.Close();
                call(s, "contextMagicItemClicked", new ToolStripMenuItem { Tag = Character.Awakened.MAGICIAN }, EventArgs.Empty);
                call(s, "singleValueKeyDown", field<TextBox>(s, "textMag"), new KeyEventArgs(Keys.Up));
                call(s, "singleValueKeyDown", field<TextBox>(s, "textDurch"), new KeyEventArgs(Keys.Up));
                TextBox essence = field<TextBox>(s, "textEssenz");
                // Written with the current culture's decimal separator, so the sheet's parsing
                // reads 4.5.
                essence.Text = (4.5f).ToString();
                call(s, "textEssenz_Leave", essence, EventArgs.Empty);
                field<TextBox>(s, "textDescription").Text = "Ein Test";
                // Clicking the name label opens the name box, and Return confirms the new name.
                call(s, "labelCharName_Click", null, EventArgs.Empty);
                field<TextBox>(s, "textCharName").Text = "Bea";
                call(s, "textCharName_KeyDown", null, new KeyEventArgs(Keys.Return));
                Assert.Equal(new object[] { m.C.getAttribute(Attribute.Type.MAG).NaturalValue, 2, 4.5f, "Ein Test", "Bea" },
                             new object[] { 2, m.C.getAttributeValue(Attribute.Type.PASS), m.C.getEssence(), m.C.Story, m.A.Name });
                Assert.Contains("Bea", s.Text);
                call(s, "contextMagicItemClicked", new ToolStripMenuItem { Tag = Character.Awakened.TECHONMANCER }, EventArgs.Empty);
                // Switching to technomancer carries the value 2 over to Resonance, and Up raises
                // it to 3.
                call(s, "singleValueKeyDown", field<TextBox>(s, "textMag"), new KeyEventArgs(Keys.Up));   // Resonance 2 (was Magic) + 1

                CharManager back = reload(m);                                              // and saved with the character
                Assert.Equal(new object[] { "Bea", 4, 2, "Ein Test", 3 }, new object[] { back.C.Name, back.C.getAttribute(Attribute.Type.BOD).NaturalValue, back.C.getAttributeValue(Attribute.Type.EDG), back.C.Story, back.C.getAttributeValue(Attribute.Type.RES) });

                // Generating values also adds a Perception skill and a commlink, which the sheet
                // lists.
                call(s, "linkGenerateValues_LinkClicked", null, null);                     // NPC: random values, perception, commlink
                Assert.NotNull(m.C.searchSkill("Perception"));
                Assert.InRange(m.C.getAttribute(Attribute.Type.BOD).NaturalValue, 1, 10);
                Assert.Equal(m.C.getCommlink(0), field<CheckedListBox>(s, "chkCommlinks").Items[0]);
                s.Close();
            }
        }

        [Fact]
        public void SkillAddedThroughAddSkillIsShownChangedTestedSavedAndRemoved()
        {
            using (Form1 f = start())
            {
                CharManager m = new CharManager(character(3, 3), false);
                CharacterSheet s = sheetOf(f, m);
                answer<AddSkill>(d =>
                {
                    ComboBox combo = field<ComboBox>(d, "comboSkill");
                    foreach (Skill k in combo.Items) if (k.Name == "Pistols") combo.SelectedItem = k;   // a skill of the Firearms group
                    // If no such skill is offered, the dialog is cancelled so that it does not
                    // block, and the later asserts fail instead.
                    if (combo.SelectedItem == null) d.DialogResult = DialogResult.Cancel;
                    field<NumericUpDown>(d, "numRank").Value = 3;
                    field<TextBox>(d, "textSpecialization").Text = "Ares";
                });
                field<ToolStripMenuItem>(s, "skillHinzufügenToolStripMenuItem").PerformClick();
                ListView list = field<ListView>(s, "listSkills");
                Assert.Equal("Pistols (Ares)", list.Items[0].Text);
                Assert.Equal("3", list.Items[0].SubItems[1].Text);
                // The third column shows the abbreviation of the skill's linked attribute,
                // agility.
                Assert.Equal(Attribute.attrToAbbr(Attribute.Type.AGI), list.Items[0].SubItems[2].Text);

                list.Items[0].Selected = true;
                // The same dialog serves for changing the selected skill. Only the rank is
                // altered.
                answer<AddSkill>(d => field<NumericUpDown>(d, "numRank").Value = 5);
                field<ToolStripMenuItem>(s, "skillÄndernToolStripMenuItem").PerformClick();
                Assert.Equal("5", list.Items[0].SubItems[1].Text);
                Skill saved = reload(m).C.searchSkill("Pistols");
                Assert.Equal(new object[] { 5, "Ares" }, new object[] { saved.Rank, saved.Specialization });

                list.Items[0].Selected = true;
                // The test asks whether the specialization applies, and the button naming it is
                // chosen.
                answer(x => x is CustomOptionDialog, x =>                                   // the specialization counts
                {
                    foreach (Control c in all(x)) if (c is Button && c.Text.Contains("Ares is valid")) { ((Button)c).PerformClick(); break; }
                });
                field<ToolStripMenuItem>(s, "probeAblegenToolStripMenuItem").PerformClick();   // the dice window opens with the skill test
                DiceTests dice = f.openDiceTestWindow();
                // The dice window shows attribute 1, rank 5 and 2 in the modifier field after the
                // specialization was accepted.
                Assert.Equal(new[] { 1m, 5m, 2m }, new[] { field<NumericUpDown>(dice, "numSucAttr").Value, field<NumericUpDown>(dice, "numSucSkill").Value, field<NumericUpDown>(dice, "numSucMod").Value });
                dice.Close();
                list.Items[0].Selected = true;
                field<ToolStripMenuItem>(s, "skillEntfernenToolStripMenuItem").PerformClick();
                Assert.Empty(list.Items);
                Assert.Null(m.C.searchSkill("Pistols"));
                s.Close();
            }
        }

        [Fact]
        public void WeaponAddedEditedLoadedWithNewAmmunitionUnloadedReloadedAndRemoved()
        {
            using (Form1 f = start())
            {
                CharManager m = new CharManager(character(3, 3), false);
                CharacterSheet s = sheetOf(f, m);
                CheckedListBox weapons = field<CheckedListBox>(s, "chkWeapons");
                // Only name and AP are set. DV 5 and physical damage come from the dialog's
                // defaults, as the list text shows.
                answer<AddWeapon>(d => { field<TextBox>(d, "textName").Text = "Predator"; field<NumericUpDown>(d, "numAP").Value = -1; });
                field<ToolStripMenuItem>(s, "weaponHinzufügenToolStripMenuItem").PerformClick();
                Weapon w = m.C.getWeapon(0);
                Assert.Equal("Predator [5P, -1]", weapons.Items[0].ToString());
                weapons.SelectedIndex = 0;
                answer<AddWeapon>(d => field<TextBox>(d, "textName").Text = "Ares Predator");
                field<ToolStripMenuItem>(s, "weaponBearbeitenToolStripMenuItem").PerformClick();
                Assert.Equal("Ares Predator", m.C.getWeapon(0).Name);

                weapons.SelectedIndex = 0;
                answer<AddAmmunition>(d =>
                {
                    field<TextBox>(d, "textName").Text = "Gel";
                    field<NumericUpDown>(d, "numDV").Value = 1;
                    field<NumericUpDown>(d, "numAP").Value = 2;
                    // Index 2 of the damage change list makes the damage stun, which the list text
                    // shows as S.
                    field<ComboBox>(d, "comboChange").SelectedIndex = 2;                  // becomes stun
                });
                field<ToolStripMenuItem>(s, "WaffeNeueMunitionToolStripMenuItem").PerformClick();
                // DV 5 + 1 = 6 and AP -1 + 2 = +1, with 10 of 10 rounds loaded from the new stack.
                Assert.Equal("Ares Predator [6S, +1] 10/10 Gel", weapons.Items[0].ToString());
                Ammunition gel = (Ammunition)field<ListBox>(s, "listAmmo").Items[0];
                Assert.Same(gel, w.ammoInUse());

                weapons.SelectedIndex = 0;
                field<ToolStripMenuItem>(s, "entladenToolStripMenuItem").PerformClick();
                Assert.Null(w.ammoInUse());
                weapons.SelectedIndex = 0;
                // The menu's opening handler fills the load submenu with the stacks that fit the
                // weapon.
                call(s, "weaponsContextMenu_Opening", null, new System.ComponentModel.CancelEventArgs());         // the compatible stacks are offered
                ToolStripItem offered = field<ToolStripMenuItem>(s, "munitionLadenToolStripMenuItem").DropDownItems[0];
                Assert.Equal("Gel (x10)", offered.Text);
                offered.PerformClick();
                w.shoot(4);
                weapons.SelectedIndex = 0;
                field<ToolStripMenuItem>(s, "nachladenToolStripMenuItem").PerformClick();
                // 4 shots leave the stack at 10 - 4 = 6, so the reload is capped at 6.
                Assert.Equal(6, w.RemainingAmmo);                                           // the stack had 6 left
                weapons.SelectedIndex = 0;
                field<ToolStripMenuItem>(s, "weaponEntfernenToolStripMenuItem").PerformClick();
                Assert.Empty(weapons.Items);
                s.Close();
            }
        }

        [Fact]
        public void ArmorChangedOnTheSheet()
        {
            using (Form1 f = start())
            {
                CharManager m = new CharManager(character(3, 3), false);
                CharacterSheet s = sheetOf(f, m);
                answer<ChangeArmor>(d =>
                {
                    field<TextBox>(d, "textName").Text = "Panzerjacke";
                    field<NumericUpDown>(d, "numBallistic").Value = 8;
                    field<NumericUpDown>(d, "numImpact").Value = 6;
                });
                field<ToolStripMenuItem>(s, "armorHinzufügenToolStripMenuItem").PerformClick();
                Label label = field<Label>(s, "labelArmor");
                Assert.Equal(string.Format("Armor: {0}/{1}", 8, 6), label.Text);
                CheckedListBox armors = field<CheckedListBox>(s, "chkArmors");
                armors.SelectedIndex = 0;
                answer<ChangeArmor>(d => field<NumericUpDown>(d, "numBallistic").Value = 10);
                field<ToolStripMenuItem>(s, "armorBearbeitenToolStripMenuItem").PerformClick();
                Assert.Equal(string.Format("Armor: {0}/{1}", 10, 6), label.Text);
                armors.SelectedIndex = 0;
                // An unchecked armor is not worn, so both values drop to 0.
                armors.SetItemChecked(0, false);                                            // taken off
                Assert.Equal(string.Format("Armor: {0}/{1}", 0, 0), label.Text);
                s.Close();
            }
        }

        [Fact]
        public void PortraitFromFileAndWebExportedAsPngDeletedAndSignatureColourOnTheMarker()
        {
            using (Form1 f = start())
            using (var http = new System.Net.HttpListener())
            {
                string dir = Directory.CreateDirectory(s_dir).FullName;
                string jpeg = Path.Combine(dir, "face.jpg");
                using (var b = new System.Drawing.Bitmap(30, 40)) b.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
                CharManager m = new CharManager(character(3, 3), false);
                CharacterSheet s = sheetOf(f, m);

                answerSystemDialog(jpeg);
                field<ToolStripMenuItem>(s, "neuesBildladenToolStripMenuItem").PerformClick();
                Assert.Equal(new System.Drawing.Size(30, 40), m.C.getPortrait().Size);
                string png = Path.Combine(dir, "export.png");
                answerSystemDialog(png);
                field<ToolStripMenuItem>(s, "bildExportierenToolStripMenuItem").PerformClick();
                // Bytes 1 to 3 of a PNG file spell "PNG" in its signature, which shows the export
                // re-encoded the JPEG.
                Assert.Equal("PNG", Encoding.ASCII.GetString(File.ReadAllBytes(png), 1, 3));  // PNG, not the JPEG it came from

                // A random port from 38000 to 39999 on the loopback address lowers the chance of a
                // clash. The listener answers one request with the exported PNG.
                int port = 38000 + new Random().Next(2000);                                // the web: a picture served on 127.0.0.1
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                http.BeginGetContext(ar =>
                {
                    var ctx = http.EndGetContext(ar);
                    byte[] data = File.ReadAllBytes(png);
                    ctx.Response.ContentType = "image/png";
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                    ctx.Response.Close();
                }, null);
                field<ToolStripMenuItem>(s, "bildAusDemInternetLadenToolStripMenuItem").PerformClick();
                ImageWebBrowser web = field<ImageWebBrowser>(s, "imageBrowser");
                // The address is typed without a scheme, as a user might type it.
                field<TextBox>(web, "textAddress").Text = "127.0.0.1:" + port + "/face.png";
                field<Button>(web, "buttonLoad").PerformClick();
                // Waits up to 200 × 20 ms = 4 s for the download, keeping the UI responsive so
                // that the OK button can become enabled.
                for (int i = 0; i < 200 && !field<Button>(web, "buttonOK").Enabled; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
                Assert.Equal(new System.Drawing.Size(30, 40), web.Picture.Size);
                field<Button>(web, "buttonOK").PerformClick();
                Application.DoEvents();
                Assert.Same(web.Picture, m.C.getPortrait());

                field<ToolStripMenuItem>(s, "bildLöschenToolStripMenuItem").PerformClick();
                Assert.Null(m.C.getPortrait());

                string plan = Path.Combine(dir, "plan.png");
                using (var b = new System.Drawing.Bitmap(200, 100)) b.Save(plan);
                // A floorplan must be loaded before the character's marker can be placed on the
                // map.
                Assert.True(f.loadFloorplan(plan));
                f.getMasterLayout().addMarker(m.getMarker());                             // placed on the map (dropped there)
                // The dialog is preset to cyan and then accepted unchanged.
                field<ColorDialog>(s, "colorPicker").Color = System.Drawing.Color.Cyan;
                answerSystemDialog(null);
                field<ToolStripMenuItem>(s, "signaturfarbeSetzenToolStripMenuItem").PerformClick();
                // Compared as ARGB values, because a Color equality test also compares the
                // known-color name.
                Assert.Equal(System.Drawing.Color.Cyan.ToArgb(), m.C.SignatureColor.Value.ToArgb());
                Assert.Equal(System.Drawing.Color.Cyan.ToArgb(), m.getMarker().Col.ToArgb());
                s.Close();
            }
        }

        [Fact]
        public void DamageMonitorClicksGoToTheCharacterAndBack()
        {
            using (Form1 f = start())
            {
                CharManager m = new CharManager(character(4, 3), false);
                CharacterSheet s = sheetOf(f, m);
                call(s, "linkDamageMonitor_LinkClicked", null, null);
                DamageMonitor monitor = field<DamageMonitor>(m, "m_monitor");
                DamageBar.DamageBarControl phys = field<DamageBar.DamageBarControl>(monitor, "physDamageBar");
                // 10 boxes in rows of 3 make 4 rows of 33 pixels plus 1.
                Assert.Equal(4 * 33 + 1, phys.Height);                                      // 10 boxes: 4 rows
                // x 40 and y 40 give column 1 and row 1, so box 1·3 + 1 + 1 = 5.
                click(phys, 40, 40);                                                        // box 5
                Assert.Equal(5, m.C.getCurrentDamage(false));
                // 5 of 10 boxes shows as 50 on the sheet's progress bar.
                Assert.Equal(50, field<ProgressBar>(s, "progressPhys").Value);              // the sheet follows
                m.C.addDamage(0, 3);
                // Damage added to the character directly also moves the monitor's stun bar.
                Assert.Equal(3, field<DamageBar.DamageBarControl>(monitor, "stunDamageBar").getDamage());
                monitor.Close();
                s.Close();
            }
        }

        [Fact]
        public void InflictDamageDodgeResultInTheStatusBarKnockDownAndStabilize()
        {
            HouseRules.setInEffect(HouseRules.Rules.SubtractArmorFromDamage, true);       // armor stands for the resistance hits
            try
            {
                using (Form1 f = start())
                {
                    CharManager m = new CharManager(character(4, 3), false);
                    // The skill is tied to reaction with rank 3, so full defense includes it in
                    // the defense test.
                    m.C.addSkill(new Skill("Dodge", m.C.getAttribute(Attribute.Type.REA), 3, null));      // as the skill list names it
                    m.C.addArmor(new Armor("Panzerjacke", 8, 6) { IsActive = true });
                    CharacterSheet s = sheetOf(f, m);
                    ToolStripStatusLabel status = field<ToolStripStatusLabel>(f, "statusLabel");

                    answer<InflictDamage>(d => { field<NumericUpDown>(d, "numDV").Text = "6"; field<NumericUpDown>(d, "numHits").Text = "2"; field<CheckBox>(d, "checkFullDefense").Checked = true; });
                    string asked = null;
                    // This answer is queued before the click. It fires only after the damage
                    // dialog has been answered and has asked for the defender's hits.
                    answer<AskForTestResult>(d => { asked = field<Label>(d, "labelTest").Text; field<NumericUpDown>(d, "numHits").Text = "2"; });   // the player types 2 hits: dodged
                    call(s, "linkInflictDamage_LinkClicked", null, null);       // digits typed as the text box sets them (Mono drops one alone)
                    Assert.StartsWith("Dodge (3) + ", asked);                                // full defense: the Dodge skill counts
                    Assert.Equal("Tester dodged the attack.", status.Text);

                    int knockDowns = 0;
                    m.OnKnockDown += () => knockDowns++;
                    answer<InflictDamage>(d =>
                    {
                        field<NumericUpDown>(d, "numDV").Value = 10;
                        field<NumericUpDown>(d, "numAP").Value = -4;
                        field<NumericUpDown>(d, "numHits").Value = 8;
                        field<CheckBox>(d, "checkNoDefense").Checked = true;
                    });
                    // DV 10 plus 8 hits is 18. Ballistic 8 with AP -4 leaves 4, so 14 boxes
                    // remain.
                    call(s, "linkInflictDamage_LinkClicked", null, null);                  // 18 against 8-4: 14 boxes
                    Assert.Equal("Tester suffered 14 boxes of damage.", status.Text);
                    // The 10-box physical track fills, 4 boxes go into overflow (equal to Body, so
                    // not dead), and one knockdown follows.
                    Assert.Equal(new[] { 10, 4, 1 }, new[] { m.C.getCurrentDamage(false), m.C.getCurrentOverflow(), knockDowns });
                    LinkLabel stabilize = field<LinkLabel>(s, "linkStabilize");
                    Assert.True(stabilize.Visible);                                          // bleeding
                    call(s, "linkStabilize_LinkClicked", null, null);
                    Assert.False(stabilize.Visible);
                    s.Close();
                }
            }
            finally
            {
                HouseRules.setInEffect(HouseRules.Rules.SubtractArmorFromDamage, false);
            }
        }

        [Fact]
        public void RangeClassesOfAnAttack()
        {
            Character c = character(4, 3);
            Weapon launcher = new Weapon("Grenade launcher", 10, -2, true, Weapon.WeaponType.GrenadeLauncher);
            // The launcher has a minimum distance, and 4 falls below it.
            Assert.Equal(Weapon.Range.TOO_SHORT, launcher.getRangeClass(4, c));      // below minimum distance
            Assert.Equal(Weapon.Range.SHORT, launcher.getRangeClass(5, c));
            Assert.Equal(Weapon.Range.EXTREME, launcher.getRangeClass(500, c));
            // 500 is the launcher's extreme range, and 1 more is beyond any range class.
            Assert.Equal(Weapon.Range.UNREACHABLE, launcher.getRangeClass(501, c));  // too far for the weapon
            Weapon pistol = new Weapon("Predator", 5, -1, true, Weapon.WeaponType.HeavyPistol);
            // At 20 the pistol is in medium range, and 61 is past its extreme range.
            Assert.Equal(Weapon.Range.MEDIUM, pistol.getRangeClass(20, c));
            Assert.Equal(Weapon.Range.UNREACHABLE, pistol.getRangeClass(61, c));
        }
    }
}
