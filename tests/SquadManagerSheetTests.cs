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
using Xunit;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Tests
{
    // character sheet rules of issues 5-6: condition monitor, armor, ammunition, damage resistance, attack limits
    [Collection("SquadManager")]
    public class SquadManagerSheetTests
    {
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

        static void click(Control bar, int x, int y)
        {
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(bar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void ConditionMonitorSizeOverflowAndBars()
        {
            Character c = character(4, 3);
            Assert.Equal(10, c.getDamageBoxes(false));     // 8 + Body/2
            Assert.Equal(10, c.getDamageBoxes(true));      // 8 + Willpower/2 rounded up
            c.addDamage(0, 12);                             // stun beyond its track becomes physical
            Assert.Equal(new[] { 2, 10 }, new[] { c.getCurrentDamage(false), c.getCurrentDamage(true) });
            Assert.True(c.isUnconscious());
            c.addDamage(9, 0);                              // physical beyond its track overflows
            Assert.Equal(10, c.getCurrentDamage(false));
            Assert.Equal(1, c.getCurrentOverflow());
            Assert.False(c.isDead());
            c.addDamage(4, 0);                              // more overflow than Body: dead
            Assert.True(c.isDead());

            // the monitor's bars: rows of 3 boxes by the track's size; a click sets the damage, a click on the last box takes it back
            var bar = new DamageBar.DamageBarControl();
            int reported = -1;
            bar.OnDamageChange += d => reported = d;
            bar.setBoxes(c.getDamageBoxes(false), false);
            Assert.Equal(4 * 33 + 1, bar.Height);
            click(bar, 40, 70);                             // 2nd column, 3rd row: box 8
            Assert.Equal(8, bar.getDamage());
            Assert.Equal(8, reported);
            click(bar, 40, 70);
            Assert.Equal(7, bar.getDamage());
            click(bar, 70, 110);                            // box 12 is beyond the track
            Assert.Equal(7, bar.getDamage());

            var overflow = new DamageOverflowBar.DamageOverflowBarControl();
            overflow.setBoxes(c.getAttributeValue(Attribute.Type.BOD));
            Assert.Equal(new System.Drawing.Size(4 * 33 + 1, 34), overflow.Size);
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
            Assert.Equal(9, c.getCurrentTotalBallistic());
            Assert.Equal(8, c.getCurrentTotalImpact());
            // worn armor above twice Body: -1 per 2 points on AGI and REA, not on other tests
            Assert.Equal(-8, c.getEncumbranceModifier());
            Assert.Equal(-8, c.getTotalModifiers(Attribute.Type.AGI));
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
            Ammunition gel = new Ammunition("Gel", Weapon.WeaponType.HeavyPistol, 14, 1, 2, Weapon.DamageType.Bullets) { ChangedPhysicalDamage = false };
            c.addAmmunition(gel);
            int changes = 0;
            gel.OnAmountChanged += (s, n) => changes++;

            a.useAmmo(gel); a.reload();
            b.useAmmo(gel); b.reload();
            Assert.Equal(new[] { 10, 10 }, new[] { a.RemainingAmmo, b.RemainingAmmo });
            Assert.Equal(new[] { 6, 1 }, new[] { a.DV, a.AP });                  // the ammunition changes DV and AP
            Assert.False(a.IsPhysical);                                          // ... and makes it stun
            Assert.Equal(10, a.shoot(10));
            Assert.Equal(4, gel.Amount);
            Assert.Equal(4, b.RemainingAmmo);                                    // the other weapon can't hold more than the stack has left
            Assert.True(a.reload());
            Assert.Equal(4, a.RemainingAmmo);
            Assert.Equal(4, b.shoot(Weapon.AttackMode.WideLongBurst));
            Assert.Equal(0, gel.Amount);
            Assert.Equal(0, a.RemainingAmmo);
            Assert.False(a.reload());                                            // out of ammunition
            Assert.Equal(0, a.shoot(Weapon.AttackMode.SingleShot));
            Assert.True(changes >= 2);
            Ammunition fixedDv = new Ammunition("Spezial", Weapon.WeaponType.HeavyPistol, 10, 8, 0, Weapon.DamageType.Bullets) { DvIsFixed = true };
            b.useAmmo(fixedDv);
            Assert.Equal(8, b.DV);

            // saved with the character and read back: same stack loaded in the weapons, damage type and changes kept
            Ammunition flechette = new Ammunition("Flechette", Weapon.WeaponType.HeavyPistol, 20, 2, 5, Weapon.DamageType.FlechetteOnly) { ChangedPhysicalDamage = true, Comment = "x" };
            c.addAmmunition(flechette);
            a.useAmmo(flechette); a.reload();
            b.useAmmo(flechette); b.reload();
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
            Ammunition loaded = back.getAmmunition(1);
            Assert.Equal(Weapon.DamageType.FlechetteOnly, loaded.DamageType);
            Assert.Equal(new object[] { "Flechette", 20, 2, 5, true, "x" }, new object[] { loaded.Name, loaded.Amount, loaded.DvMod, loaded.ApMod, loaded.ChangedPhysicalDamage, loaded.Comment });
            Assert.Same(loaded, back.getWeapon(0).ammoInUse());
            Assert.Same(loaded, back.getWeapon(1).ammoInUse());
            Assert.Equal(2, loaded.getAllWeaponsUsingThis().Count);

            back.removeAmmunition(loaded);                                       // removed: the weapons are unloaded
            Assert.Null(back.getWeapon(0).ammoInUse());
            Assert.Equal(0, back.getWeapon(1).RemainingAmmo);
        }

        [Fact]
        public void DamageResistanceWithArmorAndAP()
        {
            HouseRules.setInEffect(HouseRules.Rules.SubtractArmorFromDamage, true);   // armor stands for the resistance hits: no dice
            try
            {
                Character c = character(4, 3);
                c.addArmor(new Armor("Panzerjacke", 8, 6) { IsActive = true, ChemicalProtection = 2 });
                CharManager m = new CharManager(c, true);
                int knockDowns = 0;
                m.OnKnockDown += () => knockDowns++;

                Assert.Equal(-1, m.takeDamage(6, 0, 0, false, Weapon.DamageType.Bullets, false, false, false));  // missed
                Assert.Equal(0, m.takeDamage(4, 0, 1, false, Weapon.DamageType.Bullets, false, false, false));   // 5 against 8
                Assert.Equal(3, m.takeDamage(6, -2, 3, false, Weapon.DamageType.Bullets, false, false, false));  // 9 against 8-2
                Assert.Equal(3, c.getCurrentDamage(false));
                Assert.Equal(0, knockDowns);
                Assert.Equal(5, m.takeDamage(6, -2, 3, true, Weapon.DamageType.Bullets, false, false, false));   // stun: impact 6-2
                Assert.Equal(5, c.getCurrentDamage(true));
                Assert.Equal(1, knockDowns);                                                                    // at least Body boxes
                Assert.Equal(2, m.takeDamage(6, -4, 1, false, Weapon.DamageType.Chemical, false, false, false)); // half impact + protection, no AP

                Weapon pistol = new Weapon("Predator", 5, -1, true, Weapon.WeaponType.HeavyPistol);
                pistol.useAmmo(new Ammunition("APDS", Weapon.WeaponType.HeavyPistol, 10, 0, -4, Weapon.DamageType.Bullets));
                Assert.Equal(4, m.takeDamage(pistol, 2, false, false, false));                                 // 7 against 8-5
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
            Assert.Equal(Weapon.Range.TOO_SHORT, launcher.getRangeClass(4, c));      // below minimum distance
            Assert.Equal(Weapon.Range.SHORT, launcher.getRangeClass(5, c));
            Assert.Equal(Weapon.Range.EXTREME, launcher.getRangeClass(500, c));
            Assert.Equal(Weapon.Range.UNREACHABLE, launcher.getRangeClass(501, c));  // too far for the weapon
            Weapon pistol = new Weapon("Predator", 5, -1, true, Weapon.WeaponType.HeavyPistol);
            Assert.Equal(Weapon.Range.MEDIUM, pistol.getRangeClass(20, c));
            Assert.Equal(Weapon.Range.UNREACHABLE, pistol.getRangeClass(61, c));
        }
    }
}
