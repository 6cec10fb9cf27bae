/*
 * Models a single weapon: its base statistics, offered fire modes and modifications, the rounds
 * loaded and the ammunition stock it draws from. Getters such as AP, DV and Damage combine the
 * base fields with the linked Ammunition, while useAmmo, reload and shoot move rounds between
 * stock and magazine and report changes to the loaded count, magazine size or stock link through
 * OnAmmoChanged. A static constructor fills display-name tables and a per-type distance table
 * whose entries are either fixed distances or multiples of Strength, which getLowerRangeBound and
 * getUpperRangeBound resolve against the wielding Character for getRangeClass. canShoot checks an
 * attack mode against the current fire mode, shoot(AttackMode) turns it into a round count, and
 * calcRecoil turns the rounds fired into recoil. A stock must be linked with useAmmo before reload
 * can load anything.
 */
namespace Squad_Manager.Equipment {
    using Squad_Manager.Actors;
    using Squad_Manager.UI;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// The ammunition-adjusted getters (AP, DV, Damage, IsPhysical) change their result only while
    /// the stored damage type is Bullets and a stock is linked; with any other stored type the
    /// linked stock is ignored for these values, and the Pure* getters always return the stored
    /// fields.
    /// </summary>
    public class Weapon {
        /// <summary>
        /// Backing delegate for OnAmmoChanged; each notification passes the weapon, the loaded
        /// round count and the magazine size, and is raised from AmmoSize, RemainingAmmo and
        /// useAmmo.
        /// </summary>
        private WeaponAmmoChangedEventHandler m_ammoChanged;
        /// <summary>
        /// A rangeBounds entry at or above this marker is not a distance but a Strength multiple
        /// held in the low 16 bits. For example rangeSTRx10 is 0xffff000a, so with STR 4 the bound
        /// becomes (0xffff000a - 0xffff0000) * 4 = 40.
        /// </summary>
        protected const uint rangeSpecialRange = 0xffff0000;
        protected const uint rangeSTRx1 = 0xffff0001;
        protected const uint rangeSTRx10 = 0xffff000a;
        protected const uint rangeSTRx15 = 0xffff000f;
        protected const uint rangeSTRx2 = 0xffff0002;
        protected const uint rangeSTRx20 = 0xffff0014;
        protected const uint rangeSTRx25 = 0xffff0019;
        protected const uint rangeSTRx3 = 0xffff0003;
        protected const uint rangeSTRx30 = 0xffff001e;
        protected const uint rangeSTRx35 = 0xffff0023;
        protected const uint rangeSTRx4 = 0xffff0004;
        protected const uint rangeSTRx40 = 0xffff0028;
        protected const uint rangeSTRx45 = 0xffff002d;
        protected const uint rangeSTRx5 = 0xffff0005;
        protected const uint rangeSTRx50 = 0xffff0032;
        protected const uint rangeSTRx55 = 0xffff0037;
        protected const uint rangeSTRx6 = 0xffff0006;
        protected const uint rangeSTRx60 = 0xffff003c;
        protected const uint rangeSTRx7 = 0xffff0007;
        protected const uint rangeSTRx8 = 0xffff0008;
        protected const uint rangeSTRx9 = 0xffff0009;
        /// <summary>
        /// One row per WeaponType value with five columns: column 0 is the minimum distance below
        /// which a target counts as too close, columns 1 to 4 are inclusive upper bounds of the
        /// four range classes. Rows are indexed by the enum's byte value, so the row count from
        /// Enum.GetValues covers every index only while the values run from 0 without gaps.
        /// </summary>
        protected static uint[,] rangeBounds;
        private Weapon.AmmunitionType m_ammoType;
        private int m_ap;
        /// <summary>
        /// Magazine capacity, 10 by default and kept above 0 by the AmmoSize setter.
        /// </summary>
        private int m_ammoSize;
        private string m_comment;
        private Weapon.DamageType m_damageType;
        private int m_dv;
        /// <summary>
        /// Bit mask of offered fire modes; setFireModes and clearFireMode change it without
        /// touching m_currentFireMode.
        /// </summary>
        private Weapon.FireModeFlag m_fireModes;
        private Weapon.FireModeFlag m_currentFireMode;
        private bool m_isHV;
        private bool m_isPhysical;
        /// <summary>
        /// Ammunition stock the weapon draws from, or null; useAmmo keeps the stock's own list of
        /// weapons using it in step with this field.
        /// </summary>
        private Ammunition m_linkedAmmo;
        private Weapon.SpecialModificationFlag m_modifications;
        private string m_name;
        private int m_rc;
        private int m_rcAdditional;
        /// <summary>
        /// Rounds currently loaded, kept between 0 and m_ammoSize by AmmoSize and setRemainingAmmo;
        /// separate from the stock's Amount, which only shoot reduces.
        /// </summary>
        private int m_remainingAmmo;
        /// <summary>
        /// Selects the rangeBounds row; equal to m_type unless RangeType is set on its own, which
        /// lets a weapon measure distances with another type's row.
        /// </summary>
        private Weapon.WeaponType m_rangeType;
        private Weapon.WeaponType m_type;
        /// <summary>
        /// English and localized display names per WeaponType, filled once in the static
        /// constructor; UNKNOWN and BORDER_ARSENAL_2070 have no entry.
        /// </summary>
        private static Dictionary<Weapon.WeaponType, string> typeNamesEnglish;
        private static Dictionary<Weapon.WeaponType, string> typeNamesLocale;

        /// <summary>
        /// Runs once before the type is first used. The English table asks the resource manager for
        /// the "en" culture explicitly, while the locale table reads the Messages properties, so
        /// its values stay whatever those properties returned at that moment.
        /// </summary>
        static Weapon() {
            CultureInfo ci = new CultureInfo("en");
            Weapon.typeNamesEnglish = new Dictionary<Weapon.WeaponType, string>();
            typeNamesEnglish[Weapon.WeaponType.Blade] = Messages.ResourceManager.GetString("WeaponType_Blade", ci);
            typeNamesEnglish[Weapon.WeaponType.Clubs] = Messages.ResourceManager.GetString("WeaponType_Clubs", ci);
            typeNamesEnglish[Weapon.WeaponType.ExoticMeleeWeapon] = Messages.ResourceManager.GetString("WeaponType_ExoticMeleeWeapon", ci);
            typeNamesEnglish[Weapon.WeaponType.Unarmed] = Messages.ResourceManager.GetString("WeaponType_Unarmed", ci);
            typeNamesEnglish[Weapon.WeaponType.Bow] = Messages.ResourceManager.GetString("WeaponType_Bow", ci);
            typeNamesEnglish[Weapon.WeaponType.LightCrossbow] = Messages.ResourceManager.GetString("WeaponType_LightCrossbow", ci);
            typeNamesEnglish[Weapon.WeaponType.MediumCrossbow] = Messages.ResourceManager.GetString("WeaponType_MediumCrossbow", ci);
            typeNamesEnglish[Weapon.WeaponType.HeavyCrossbow] = Messages.ResourceManager.GetString("WeaponType_HeavyCrossbow", ci);
            typeNamesEnglish[Weapon.WeaponType.Throwing] = Messages.ResourceManager.GetString("WeaponType_Throwing", ci);
            typeNamesEnglish[Weapon.WeaponType.Shuriken] = Messages.ResourceManager.GetString("WeaponType_Shuriken", ci);
            typeNamesEnglish[Weapon.WeaponType.ThrownGrenade] = Messages.ResourceManager.GetString("WeaponType_ThrownGrenade", ci);
            typeNamesEnglish[Weapon.WeaponType.AerodynamicGrenade] = Messages.ResourceManager.GetString("WeaponType_AerodynamicGrenade", ci);
            typeNamesEnglish[Weapon.WeaponType.Taser] = Messages.ResourceManager.GetString("WeaponType_Taser", ci);
            typeNamesEnglish[Weapon.WeaponType.HoldOut] = Messages.ResourceManager.GetString("WeaponType_HoldOut", ci);
            typeNamesEnglish[Weapon.WeaponType.LightPistol] = Messages.ResourceManager.GetString("WeaponType_LightPistol", ci);
            typeNamesEnglish[Weapon.WeaponType.HeavyPistol] = Messages.ResourceManager.GetString("WeaponType_HeavyPistol", ci);
            typeNamesEnglish[Weapon.WeaponType.MachinePistol] = Messages.ResourceManager.GetString("WeaponType_MachinePistol", ci);
            typeNamesEnglish[Weapon.WeaponType.SubmachineGun] = Messages.ResourceManager.GetString("WeaponType_SubmachineGun", ci);
            typeNamesEnglish[Weapon.WeaponType.AssaultRifle] = Messages.ResourceManager.GetString("WeaponType_AssaultRifle", ci);
            typeNamesEnglish[Weapon.WeaponType.SportRifle] = Messages.ResourceManager.GetString("WeaponType_SportRifle", ci);
            typeNamesEnglish[Weapon.WeaponType.SniperRifle] = Messages.ResourceManager.GetString("WeaponType_SniperRifle", ci);
            typeNamesEnglish[Weapon.WeaponType.Shotgun] = Messages.ResourceManager.GetString("WeaponType_Shotgun", ci);
            typeNamesEnglish[Weapon.WeaponType.ShotgunFlechette] = Messages.ResourceManager.GetString("WeaponType_ShotgunFlechette", ci);
            typeNamesEnglish[Weapon.WeaponType.ExoticRangedWeapon] = Messages.ResourceManager.GetString("WeaponType_ExoticRangedWeapon", ci);
            typeNamesEnglish[Weapon.WeaponType.LightMachineGun] = Messages.ResourceManager.GetString("WeaponType_LightMachineGun", ci);
            typeNamesEnglish[Weapon.WeaponType.MediumMachineGun] = Messages.ResourceManager.GetString("WeaponType_MediumMachineGun", ci);
            typeNamesEnglish[Weapon.WeaponType.HeavyMachineGun] = Messages.ResourceManager.GetString("WeaponType_HeavyMachineGun", ci);
            typeNamesEnglish[Weapon.WeaponType.AssaultCannon] = Messages.ResourceManager.GetString("WeaponType_AssaultCannon", ci);
            typeNamesEnglish[Weapon.WeaponType.GrenadeLauncher] = Messages.ResourceManager.GetString("WeaponType_GrenadeLauncher", ci);
            typeNamesEnglish[Weapon.WeaponType.MissileLauncher] = Messages.ResourceManager.GetString("WeaponType_MissileLauncher", ci);
            typeNamesEnglish[Weapon.WeaponType.Mortar] = Messages.ResourceManager.GetString("WeaponType_Mortar", ci);
            typeNamesEnglish[Weapon.WeaponType.Ballista] = Messages.ResourceManager.GetString("WeaponType_Ballista", ci);
            typeNamesEnglish[Weapon.WeaponType.PistolCrossbow] = Messages.ResourceManager.GetString("WeaponType_PistolCrossbow", ci);

            Weapon.typeNamesLocale = new Dictionary<Weapon.WeaponType, string>();
            typeNamesLocale[Weapon.WeaponType.Blade] = Messages.WeaponType_Blade;
            typeNamesLocale[Weapon.WeaponType.Clubs] = Messages.WeaponType_Clubs;
            typeNamesLocale[Weapon.WeaponType.ExoticMeleeWeapon] = Messages.WeaponType_ExoticMeleeWeapon;
            typeNamesLocale[Weapon.WeaponType.Unarmed] = Messages.WeaponType_Unarmed;
            typeNamesLocale[Weapon.WeaponType.Bow] = Messages.WeaponType_Bow;
            typeNamesLocale[Weapon.WeaponType.LightCrossbow] = Messages.WeaponType_LightCrossbow;
            typeNamesLocale[Weapon.WeaponType.MediumCrossbow] = Messages.WeaponType_MediumCrossbow;
            typeNamesLocale[Weapon.WeaponType.HeavyCrossbow] = Messages.WeaponType_HeavyCrossbow;
            typeNamesLocale[Weapon.WeaponType.Throwing] = Messages.WeaponType_Throwing;
            typeNamesLocale[Weapon.WeaponType.Shuriken] = Messages.WeaponType_Shuriken;
            typeNamesLocale[Weapon.WeaponType.ThrownGrenade] = Messages.WeaponType_ThrownGrenade;
            typeNamesLocale[Weapon.WeaponType.AerodynamicGrenade] = Messages.WeaponType_AerodynamicGrenade;
            typeNamesLocale[Weapon.WeaponType.Taser] = Messages.WeaponType_Taser;
            typeNamesLocale[Weapon.WeaponType.HoldOut] = Messages.WeaponType_HoldOut;
            typeNamesLocale[Weapon.WeaponType.LightPistol] = Messages.WeaponType_LightPistol;
            typeNamesLocale[Weapon.WeaponType.HeavyPistol] = Messages.WeaponType_HeavyPistol;
            typeNamesLocale[Weapon.WeaponType.MachinePistol] = Messages.WeaponType_MachinePistol;
            typeNamesLocale[Weapon.WeaponType.SubmachineGun] = Messages.WeaponType_SubmachineGun;
            typeNamesLocale[Weapon.WeaponType.AssaultRifle] = Messages.WeaponType_AssaultRifle;
            typeNamesLocale[Weapon.WeaponType.SportRifle] = Messages.WeaponType_SportRifle;
            typeNamesLocale[Weapon.WeaponType.SniperRifle] = Messages.WeaponType_SniperRifle;
            typeNamesLocale[Weapon.WeaponType.Shotgun] = Messages.WeaponType_Shotgun;
            typeNamesLocale[Weapon.WeaponType.ShotgunFlechette] = Messages.WeaponType_ShotgunFlechette;
            typeNamesLocale[Weapon.WeaponType.ExoticRangedWeapon] = Messages.WeaponType_ExoticRangedWeapon;
            typeNamesLocale[Weapon.WeaponType.LightMachineGun] = Messages.WeaponType_LightMachineGun;
            typeNamesLocale[Weapon.WeaponType.MediumMachineGun] = Messages.WeaponType_MediumMachineGun;
            typeNamesLocale[Weapon.WeaponType.HeavyMachineGun] = Messages.WeaponType_HeavyMachineGun;
            typeNamesLocale[Weapon.WeaponType.AssaultCannon] = Messages.WeaponType_AssaultCannon;
            typeNamesLocale[Weapon.WeaponType.GrenadeLauncher] = Messages.WeaponType_GrenadeLauncher;
            typeNamesLocale[Weapon.WeaponType.MissileLauncher] = Messages.WeaponType_MissileLauncher;
            typeNamesLocale[Weapon.WeaponType.Mortar] = Messages.WeaponType_Mortar;
            typeNamesLocale[Weapon.WeaponType.Ballista] = Messages.WeaponType_Ballista;
            typeNamesLocale[Weapon.WeaponType.PistolCrossbow] = Messages.WeaponType_PistolCrossbow;

            // Rows left unassigned below (UNKNOWN, ExoticRangedWeapon, BORDER_ARSENAL_2070) stay
            // all zero, so for those types getRangeClass returns SHORT at distance 0 and
            // UNREACHABLE for any greater distance.
            Weapon.rangeBounds = new uint[Enum.GetValues(typeof(Weapon.WeaponType)).Length, 5];
            // short, medium, far, extreme
            Array.Clear(Weapon.rangeBounds, 0, Weapon.rangeBounds.Length);
            // Melee rows allow distances 0 and 1, both SHORT because the short upper bound is
            // already 1; the equal bounds leave MEDIUM to EXTREME empty, so a distance of 2 is
            // UNREACHABLE.
            rangeBounds[(uint)Weapon.WeaponType.Blade, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.Blade, 1] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Blade, 2] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Blade, 3] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Blade, 4] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Clubs, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.Clubs, 1] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Clubs, 2] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Clubs, 3] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Clubs, 4] = 1;
            rangeBounds[(uint)Weapon.WeaponType.ExoticMeleeWeapon, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.ExoticMeleeWeapon, 1] = 1;
            rangeBounds[(uint)Weapon.WeaponType.ExoticMeleeWeapon, 2] = 1;
            rangeBounds[(uint)Weapon.WeaponType.ExoticMeleeWeapon, 3] = 1;
            rangeBounds[(uint)Weapon.WeaponType.ExoticMeleeWeapon, 4] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Unarmed, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.Unarmed, 1] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Unarmed, 2] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Unarmed, 3] = 1;
            rangeBounds[(uint)Weapon.WeaponType.Unarmed, 4] = 1;

            rangeBounds[(uint)Weapon.WeaponType.Taser, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.Taser, 1] = 5;
            rangeBounds[(uint)Weapon.WeaponType.Taser, 2] = 10;
            rangeBounds[(uint)Weapon.WeaponType.Taser, 3] = 15;
            rangeBounds[(uint)Weapon.WeaponType.Taser, 4] = 20;
            rangeBounds[(uint)Weapon.WeaponType.HoldOut, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.HoldOut, 1] = 5; // 5
            rangeBounds[(uint)Weapon.WeaponType.HoldOut, 2] = 15; // 15
            rangeBounds[(uint)Weapon.WeaponType.HoldOut, 3] = 30; // 30
            rangeBounds[(uint)Weapon.WeaponType.HoldOut, 4] = 50; // 50
            rangeBounds[(uint)Weapon.WeaponType.LightPistol, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.LightPistol, 1] = 5; // 5
            rangeBounds[(uint)Weapon.WeaponType.LightPistol, 2] = 15; // 15
            rangeBounds[(uint)Weapon.WeaponType.LightPistol, 3] = 30; // 30
            rangeBounds[(uint)Weapon.WeaponType.LightPistol, 4] = 50; // 50
            rangeBounds[(uint)Weapon.WeaponType.HeavyPistol, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.HeavyPistol, 1] = 5; // 5
            rangeBounds[(uint)Weapon.WeaponType.HeavyPistol, 2] = 20; // 20
            rangeBounds[(uint)Weapon.WeaponType.HeavyPistol, 3] = 40; // 40
            rangeBounds[(uint)Weapon.WeaponType.HeavyPistol, 4] = 60; // 60
            rangeBounds[(uint)Weapon.WeaponType.MachinePistol, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.MachinePistol, 1] = 5; // 5
            rangeBounds[(uint)Weapon.WeaponType.MachinePistol, 2] = 15; // 15
            rangeBounds[(uint)Weapon.WeaponType.MachinePistol, 3] = 30; // 30
            rangeBounds[(uint)Weapon.WeaponType.MachinePistol, 4] = 50; // 50
            rangeBounds[(uint)Weapon.WeaponType.SubmachineGun, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.SubmachineGun, 1] = 10; // 10
            rangeBounds[(uint)Weapon.WeaponType.SubmachineGun, 2] = 40; // 40
            rangeBounds[(uint)Weapon.WeaponType.SubmachineGun, 3] = 80; // 80
            rangeBounds[(uint)Weapon.WeaponType.SubmachineGun, 4] = 150; // 150
            rangeBounds[(uint)Weapon.WeaponType.AssaultRifle, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.AssaultRifle, 1] = 50; // 50
            rangeBounds[(uint)Weapon.WeaponType.AssaultRifle, 2] = 150; // 150
            rangeBounds[(uint)Weapon.WeaponType.AssaultRifle, 3] = 350; // 350
            rangeBounds[(uint)Weapon.WeaponType.AssaultRifle, 4] = 550; // 550
            rangeBounds[(uint)Weapon.WeaponType.Shotgun, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.Shotgun, 1] = 10; // 10
            rangeBounds[(uint)Weapon.WeaponType.Shotgun, 2] = 40; // 40
            rangeBounds[(uint)Weapon.WeaponType.Shotgun, 3] = 80; // 80
            rangeBounds[(uint)Weapon.WeaponType.Shotgun, 4] = 150; // 150
            rangeBounds[(uint)Weapon.WeaponType.ShotgunFlechette, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.ShotgunFlechette, 1] = 10; // 10
            rangeBounds[(uint)Weapon.WeaponType.ShotgunFlechette, 2] = 25; // 25
            rangeBounds[(uint)Weapon.WeaponType.ShotgunFlechette, 3] = 40; // 40
            rangeBounds[(uint)Weapon.WeaponType.ShotgunFlechette, 4] = 60; // 60
            rangeBounds[(uint)Weapon.WeaponType.SniperRifle, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.SniperRifle, 1] = 150; // 150
            rangeBounds[(uint)Weapon.WeaponType.SniperRifle, 2] = 350; // 350
            rangeBounds[(uint)Weapon.WeaponType.SniperRifle, 3] = 800; // 800
            rangeBounds[(uint)Weapon.WeaponType.SniperRifle, 4] = 1500; // 1500
            rangeBounds[(uint)Weapon.WeaponType.SportRifle, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.SportRifle, 1] = 100; // 100
            rangeBounds[(uint)Weapon.WeaponType.SportRifle, 2] = 250; // 250
            rangeBounds[(uint)Weapon.WeaponType.SportRifle, 3] = 500; // 500
            rangeBounds[(uint)Weapon.WeaponType.SportRifle, 4] = 750; // 750
            rangeBounds[(uint)Weapon.WeaponType.LightMachineGun, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.LightMachineGun, 1] = 75; // 75
            rangeBounds[(uint)Weapon.WeaponType.LightMachineGun, 2] = 200; // 200
            rangeBounds[(uint)Weapon.WeaponType.LightMachineGun, 3] = 400; // 400
            rangeBounds[(uint)Weapon.WeaponType.LightMachineGun, 4] = 800; // 800
            rangeBounds[(uint)Weapon.WeaponType.MediumMachineGun, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.MediumMachineGun, 1] = 80; // 80
            rangeBounds[(uint)Weapon.WeaponType.MediumMachineGun, 2] = 250; // 250
            rangeBounds[(uint)Weapon.WeaponType.MediumMachineGun, 3] = 750; // 750
            rangeBounds[(uint)Weapon.WeaponType.MediumMachineGun, 4] = 1200; // 1200
            rangeBounds[(uint)Weapon.WeaponType.HeavyMachineGun, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.HeavyMachineGun, 1] = 80; // 80
            rangeBounds[(uint)Weapon.WeaponType.HeavyMachineGun, 2] = 250; // 250
            rangeBounds[(uint)Weapon.WeaponType.HeavyMachineGun, 3] = 750; // 750
            rangeBounds[(uint)Weapon.WeaponType.HeavyMachineGun, 4] = 1200; // 1200
            rangeBounds[(uint)Weapon.WeaponType.AssaultCannon, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.AssaultCannon, 1] = 100; // 100
            rangeBounds[(uint)Weapon.WeaponType.AssaultCannon, 2] = 300; // 300
            rangeBounds[(uint)Weapon.WeaponType.AssaultCannon, 3] = 750; // 750
            rangeBounds[(uint)Weapon.WeaponType.AssaultCannon, 4] = 1500; // 1500
            // A nonzero column 0 sets a minimum distance: a grenade launcher target at 4 is
            // TOO_SHORT, at 5 it is SHORT.
            rangeBounds[(uint)Weapon.WeaponType.GrenadeLauncher, 0] = 5; // 5
            rangeBounds[(uint)Weapon.WeaponType.GrenadeLauncher, 1] = 50; // 50
            rangeBounds[(uint)Weapon.WeaponType.GrenadeLauncher, 2] = 100; // 100
            rangeBounds[(uint)Weapon.WeaponType.GrenadeLauncher, 3] = 150; // 150
            rangeBounds[(uint)Weapon.WeaponType.GrenadeLauncher, 4] = 500; // 500
            rangeBounds[(uint)Weapon.WeaponType.MissileLauncher, 0] = 20; // 20
            rangeBounds[(uint)Weapon.WeaponType.MissileLauncher, 1] = 70; // 70
            rangeBounds[(uint)Weapon.WeaponType.MissileLauncher, 2] = 150; // 150
            rangeBounds[(uint)Weapon.WeaponType.MissileLauncher, 3] = 450; // 450
            rangeBounds[(uint)Weapon.WeaponType.MissileLauncher, 4] = 1500; // 1500
            rangeBounds[(uint)Weapon.WeaponType.Bow, 0] = 0;
            // Bow bounds scale with the wielder's Strength: with STR 5 the short, medium, far and
            // extreme upper bounds become 5, 50, 150 and 300.
            rangeBounds[(uint)Weapon.WeaponType.Bow, 1] = rangeSTRx1;
            rangeBounds[(uint)Weapon.WeaponType.Bow, 2] = rangeSTRx10;
            rangeBounds[(uint)Weapon.WeaponType.Bow, 3] = rangeSTRx30;
            rangeBounds[(uint)Weapon.WeaponType.Bow, 4] = rangeSTRx60;
            rangeBounds[(uint)Weapon.WeaponType.LightCrossbow, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.LightCrossbow, 1] = 6;
            rangeBounds[(uint)Weapon.WeaponType.LightCrossbow, 2] = 24;
            rangeBounds[(uint)Weapon.WeaponType.LightCrossbow, 3] = 60;
            rangeBounds[(uint)Weapon.WeaponType.LightCrossbow, 4] = 120;
            rangeBounds[(uint)Weapon.WeaponType.MediumCrossbow, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.MediumCrossbow, 1] = 9;
            rangeBounds[(uint)Weapon.WeaponType.MediumCrossbow, 2] = 36;
            rangeBounds[(uint)Weapon.WeaponType.MediumCrossbow, 3] = 90;
            rangeBounds[(uint)Weapon.WeaponType.MediumCrossbow, 4] = 150;
            rangeBounds[(uint)Weapon.WeaponType.HeavyCrossbow, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.HeavyCrossbow, 1] = 15;
            rangeBounds[(uint)Weapon.WeaponType.HeavyCrossbow, 2] = 45;
            rangeBounds[(uint)Weapon.WeaponType.HeavyCrossbow, 3] = 120;
            rangeBounds[(uint)Weapon.WeaponType.HeavyCrossbow, 4] = 180;
            rangeBounds[(uint)Weapon.WeaponType.PistolCrossbow, 0] = 0; 
            rangeBounds[(uint)Weapon.WeaponType.PistolCrossbow, 1] = 5;
            rangeBounds[(uint)Weapon.WeaponType.PistolCrossbow, 2] = 15;
            rangeBounds[(uint)Weapon.WeaponType.PistolCrossbow, 3] = 30;
            rangeBounds[(uint)Weapon.WeaponType.PistolCrossbow, 4] = 50; 
            rangeBounds[(uint)Weapon.WeaponType.Throwing, 0] = 0;
            // With STR 5 a throwing weapon's upper bounds are 5, 10, 15 and 25, so a target at 12
            // is FAR.
            rangeBounds[(uint)Weapon.WeaponType.Throwing, 1] = rangeSTRx1;
            rangeBounds[(uint)Weapon.WeaponType.Throwing, 2] = rangeSTRx2;
            rangeBounds[(uint)Weapon.WeaponType.Throwing, 3] = rangeSTRx3;
            rangeBounds[(uint)Weapon.WeaponType.Throwing, 4] = rangeSTRx5;
            rangeBounds[(uint)Weapon.WeaponType.Shuriken, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.Shuriken, 1] = rangeSTRx1;
            rangeBounds[(uint)Weapon.WeaponType.Shuriken, 2] = rangeSTRx2;
            rangeBounds[(uint)Weapon.WeaponType.Shuriken, 3] = rangeSTRx5;
            rangeBounds[(uint)Weapon.WeaponType.Shuriken, 4] = rangeSTRx7;
            rangeBounds[(uint)Weapon.WeaponType.ThrownGrenade, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.ThrownGrenade, 1] = rangeSTRx2;
            rangeBounds[(uint)Weapon.WeaponType.ThrownGrenade, 2] = rangeSTRx4;
            rangeBounds[(uint)Weapon.WeaponType.ThrownGrenade, 3] = rangeSTRx6;
            rangeBounds[(uint)Weapon.WeaponType.ThrownGrenade, 4] = rangeSTRx10;
            rangeBounds[(uint)Weapon.WeaponType.AerodynamicGrenade, 0] = 0;
            rangeBounds[(uint)Weapon.WeaponType.AerodynamicGrenade, 1] = rangeSTRx2;
            rangeBounds[(uint)Weapon.WeaponType.AerodynamicGrenade, 2] = rangeSTRx4;
            rangeBounds[(uint)Weapon.WeaponType.AerodynamicGrenade, 3] = rangeSTRx8;
            rangeBounds[(uint)Weapon.WeaponType.AerodynamicGrenade, 4] = rangeSTRx15;
            // Mortar and ballista have large minimum distances: a mortar target closer than 150 is
            // TOO_SHORT.
            rangeBounds[(uint)Weapon.WeaponType.Mortar, 0] = 150;
            rangeBounds[(uint)Weapon.WeaponType.Mortar, 1] = 300;
            rangeBounds[(uint)Weapon.WeaponType.Mortar, 2] = 1000;
            rangeBounds[(uint)Weapon.WeaponType.Mortar, 3] = 4000;
            rangeBounds[(uint)Weapon.WeaponType.Mortar, 4] = 6000;
            rangeBounds[(uint)Weapon.WeaponType.Ballista, 0] = 20;
            rangeBounds[(uint)Weapon.WeaponType.Ballista, 1] = 100;
            rangeBounds[(uint)Weapon.WeaponType.Ballista, 2] = 500;
            rangeBounds[(uint)Weapon.WeaponType.Ballista, 3] = 3000;
            rangeBounds[(uint)Weapon.WeaponType.Ballista, 4] = 5000;
        }

        /// <summary>
        /// Lock-free add: reads the delegate, builds the combined delegate and publishes it only if
        /// no other thread replaced the field in between; otherwise CompareExchange hands back the
        /// newer value and the loop retries with it.
        /// </summary>
        public event WeaponAmmoChangedEventHandler OnAmmoChanged {
            add {
                WeaponAmmoChangedEventHandler previous;
                WeaponAmmoChangedEventHandler current = this.m_ammoChanged;
                do {
                    previous = current;
                    WeaponAmmoChangedEventHandler combined = (WeaponAmmoChangedEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange<WeaponAmmoChangedEventHandler>(ref this.m_ammoChanged, combined, previous);
                }
                while (current != previous);
            }
            // Same retry loop for removal; Delegate.Remove leaves the invocation list unchanged
            // when the handler was never added.
            remove {
                WeaponAmmoChangedEventHandler previous;
                WeaponAmmoChangedEventHandler current = this.m_ammoChanged;
                do {
                    previous = current;
                    WeaponAmmoChangedEventHandler combined = (WeaponAmmoChangedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange<WeaponAmmoChangedEventHandler>(ref this.m_ammoChanged, combined, previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// Type and range row start as the same type; the weapon defaults to a 10-round clip,
        /// Bullets damage and semi-automatic as both the only offered and the current mode. No
        /// stock is linked and the magazine starts empty, so reload returns false until useAmmo
        /// links a stock holding rounds.
        /// </summary>
        public Weapon(string name, int DV, int AP, bool isPhysical, Weapon.WeaponType type) {
            this.m_name = name;
            this.m_dv = DV;
            this.m_ap = AP;
            this.m_isPhysical = isPhysical;
            this.m_type = type;
            this.m_rangeType = type;
            this.m_rc = 0;
            this.m_rcAdditional = 0;
            this.m_ammoSize = 10;
            this.m_remainingAmmo = 0;
            this.m_ammoType = Weapon.AmmunitionType.Clip;
            this.m_damageType = Weapon.DamageType.Bullets;
            this.m_fireModes = Weapon.FireModeFlag.SemiAutomatic;
            this.m_currentFireMode = Weapon.FireModeFlag.SemiAutomatic;
            this.m_modifications = Weapon.SpecialModificationFlag.NONE;
            this.m_linkedAmmo = null;
            this.m_isHV = false;
            this.m_comment = "";
        }

        public int AmmoSize {
            get {
                return this.m_ammoSize;
            }
            set {
                // Sizes of zero or below and the current size are ignored. Shrinking below the
                // loaded count clamps it through RemainingAmmo, which raises the notification
                // itself; otherwise it is raised here, so each effective change notifies once.
                // Example: size 30 with 25 loaded set to 20 gives 20 loaded and one notification
                // (20, 20).
                if ((value > 0) && (value != this.m_ammoSize)) {
                    this.m_ammoSize = value;
                    if (this.m_ammoSize < this.m_remainingAmmo) {
                        this.RemainingAmmo = this.m_ammoSize;
                    }
                    else if (this.m_ammoChanged != null) {
                        this.m_ammoChanged(this, this.m_remainingAmmo, this.m_ammoSize);
                    }
                }
            }
        }

        public int AP {
            get {
                int r = this.m_ap;
                // The stock's ApMod is added only for Bullets with a linked stock; base AP -1 with
                // ApMod -2 reads -3 here while PureAP stays -1.
                if ((this.m_damageType == Weapon.DamageType.Bullets) && (this.ammoInUse() != null)) {
                    r += this.ammoInUse().ApMod;
                }
                return r;
            }
            set {
                this.m_ap = value;
            }
        }

        public Weapon.AmmunitionType AmmoType {
            get {
                return this.m_ammoType;
            }
            set {
                this.m_ammoType = value;
            }
        }

        public string Comment {
            get {
                return this.m_comment;
            }
            set {
                this.m_comment = value;
            }
        }

        public int DV {
            get {
                int r = this.m_dv;
                // DvMod is added to the base DV, but a stock with DvIsFixed replaces the result
                // outright: base 8 with DvMod 2 reads 10, or 2 when fixed.
                if ((this.m_damageType == Weapon.DamageType.Bullets) && (this.ammoInUse() != null)) {
                    r += this.ammoInUse().DvMod;
                    if (this.ammoInUse().DvIsFixed) {
                        r = this.ammoInUse().DvMod;
                    }
                }
                return r;
            }
            set {
                // Values of zero or below are ignored and the previous DV kept.
                if (value > 0) {
                    this.m_dv = value;
                }
            }
        }

        public Weapon.DamageType Damage {
            get {
                Weapon.DamageType r = this.m_damageType;
                // With Bullets as the stored type a linked stock's own DamageType is reported
                // instead, so Damage can differ from PureDamage.
                if ((this.m_damageType == Weapon.DamageType.Bullets) && (this.ammoInUse() != null)) {
                    r = this.ammoInUse().DamageType;
                }
                return r;
            }
            set {
                // The two arsenal marker values are rejected. Chemical, Fire, Electrical and Laser
                // also set the base AP to 0, and changing back to another type later does not
                // restore the earlier AP.
                if ((value != Weapon.DamageType.BEGIN_ARSENAL) && (value != Weapon.DamageType.END_ARSENAL)) {
                    this.m_damageType = value;
                    Weapon.DamageType type2 = this.m_damageType;
                    switch (type2) {
                        case Weapon.DamageType.Chemical:
                        case Weapon.DamageType.Fire:
                        case Weapon.DamageType.Electrical:
                        case Weapon.DamageType.Laser:
                            this.AP = 0;
                            break;
                    }
                }
            }
        }

        public Weapon.FireModeFlag CurrentFireMode {
            get {
                return this.m_currentFireMode;
            }
            set {
                // Only modes present in the offered mask are accepted; anything else is ignored.
                // hasFireMode checks that every bit of the value is offered, so NONE always passes
                // and a combined value passes when all of its bits are offered.
                if (this.hasFireMode(value) && (this.m_currentFireMode != value)) {
                    this.m_currentFireMode = value;
                }
            }
        }

        public bool IsHighVelocity {
            get {
                return this.m_isHV;
            }
            set {
                this.m_isHV = value;
            }
        }

        public bool IsPhysical {
            get {
                bool r = this.m_isPhysical;
                // A Bullets weapon takes the physical or stun choice from its linked stock only
                // when that stock ChangesPhysical; ChangedPhysicalDamage.Value is then read, so
                // the stock must hold a value in that case or the nullable throws.
                if (((this.m_damageType == Weapon.DamageType.Bullets) && (this.ammoInUse() != null)) && this.ammoInUse().ChangesPhysical) {
                    r = this.ammoInUse().ChangedPhysicalDamage.Value;
                }
                return r;
            }
            set {
                this.m_isPhysical = value;
            }
        }

        public string Name {
            get {
                return this.m_name;
            }
            set {
                this.m_name = value;
            }
        }

        /// <summary>
        /// PureAP, PureDV, PureDamage and PureIsPhysical return the stored base values with no
        /// ammunition adjustment.
        /// </summary>
        public int PureAP {
            get {
                return this.m_ap;
            }
        }

        public int PureDV {
            get {
                return this.m_dv;
            }
        }

        public Weapon.DamageType PureDamage {
            get {
                return this.m_damageType;
            }
        }

        public bool PureIsPhysical {
            get {
                return this.m_isPhysical;
            }
        }

        /// <summary>
        /// Base recoil compensation, stored as given; calcRecoil subtracts it from the rounds after
        /// the first.
        /// </summary>
        public int RC {
            get {
                return this.m_rc;
            }
            set {
                this.m_rc = value;
            }
        }

        public int RcAdditional {
            get {
                return this.m_rcAdditional;
            }
            set {
                // Negative values are ignored; calcRecoil subtracts this amount only when its
                // additionalRCactive argument is true.
                if (value >= 0) {
                    this.m_rcAdditional = value;
                }
            }
        }

        public int RemainingAmmo {
            get {
                return this.m_remainingAmmo;
            }
            // Only Weapon code changes the loaded count; the notification fires only when the
            // value really changes and carries the new count and the magazine size.
            private set {
                if (this.m_remainingAmmo != value) {
                    this.m_remainingAmmo = value;
                    if (this.m_ammoChanged != null) {
                        this.m_ammoChanged(this, this.m_remainingAmmo, this.m_ammoSize);
                    }
                }
            }
        }

        /// <summary>
        /// Setting only RangeType keeps Type, and with it the skill mapping and recoil rules, while
        /// distances use another type's rangeBounds row.
        /// </summary>
        public Weapon.WeaponType RangeType {
            get {
                return this.m_rangeType;
            }
            set {
                this.m_rangeType = value;
            }
        }

        public Weapon.WeaponType Type {
            get {
                return this.m_type;
            }
            set {
                // Setting Type also resets RangeType to match, so a custom range type has to be
                // assigned after Type, not before.
                this.m_type = this.m_rangeType = value;
            }
        }

        /// <summary>
        /// Adds offered modes by OR; the current mode stays as it is.
        /// </summary>
        public void addFireMode(Weapon.FireModeFlag mode) {
            this.m_fireModes |= mode;
        }

        public void addModification(Weapon.SpecialModificationFlag mode) {
            this.m_modifications |= mode;
        }

        /// <summary>
        /// Returns the linked stock or null; every ammunition-adjusted getter and the ammo part of
        /// getFullQualifiedName read it through here.
        /// </summary>
        public Ammunition ammoInUse() {
            return this.m_linkedAmmo;
        }

        /// <summary>
        /// Relinking the same stock does nothing. Otherwise the weapon deregisters from the old
        /// stock before registering with the new one, so each stock's list matches m_linkedAmmo.
        /// Loaded rounds keep their count, and a notification carrying that unchanged count is
        /// still raised.
        /// </summary>
        public void useAmmo(Ammunition ammo) {
            if (!object.ReferenceEquals(ammo, this.m_linkedAmmo)) {
                if (this.m_linkedAmmo != null) {
                    this.m_linkedAmmo.removeWeaponUsingThis(this);
                }
                this.m_linkedAmmo = ammo;
                if (this.m_linkedAmmo != null) {
                    this.m_linkedAmmo.addWeaponUsingThis(this);
                }
                if (this.m_ammoChanged != null) {
                    this.m_ammoChanged(this, this.m_remainingAmmo, this.m_ammoSize);
                }
            }
        }

        /// <summary>
        /// Unlinks the stock and empties the magazine; this can raise two notifications, one from
        /// useAmmo when a stock was linked and one from RemainingAmmo when rounds were loaded.
        /// </summary>
        public void useNoAmmo() {
            this.useAmmo(null);
            this.RemainingAmmo = 0;
        }

        /// <summary>
        /// Decides from the current fire mode alone whether an attack mode is allowed, without
        /// looking at loaded rounds. SingleShot and SemiAutomatic allow only single shots,
        /// BurstFire only the narrow and wide bursts; any other current value, such as NONE or a
        /// combination, yields false.
        /// </summary>
        public bool canShoot(Weapon.AttackMode mode) {
            bool r = false;
            Weapon.FireModeFlag flag = this.CurrentFireMode;
            if ((flag == Weapon.FireModeFlag.SingleShot) || (flag == Weapon.FireModeFlag.SemiAutomatic)) {
                if (mode == Weapon.AttackMode.SingleShot) {
                    r = true;
                }
            }
            else if (flag == Weapon.FireModeFlag.BurstFire) {
                if ((mode == Weapon.AttackMode.NarrowBurst) || (mode == Weapon.AttackMode.WideBurst)) {
                    r = true;
                }
            }
            else if (flag == Weapon.FireModeFlag.FullAuto) {
                // In full-auto a high-velocity weapon refuses single shots, the short bursts and
                // the normal full bursts, leaving long bursts, suppressive fire and the HV full
                // bursts. A normal weapon refuses single shots and the HV full bursts, so
                // WideLongBurst, for example, passes in both cases.
                if (this.IsHighVelocity && ((((mode == Weapon.AttackMode.SingleShot) || (mode == Weapon.AttackMode.NarrowBurst)) || (mode == Weapon.AttackMode.WideBurst)) || ((mode == Weapon.AttackMode.NarrowFullBurst) || (mode == Weapon.AttackMode.WideFullBurst)))) {
                    r = false;
                }
                else if ((mode == Weapon.AttackMode.SingleShot) || (!this.IsHighVelocity && ((mode == Weapon.AttackMode.HVNarrowFullBurst) || (mode == Weapon.AttackMode.HVWideFullBurst)))) {
                    r = false;
                }
                else {
                    r = true;
                }
            }
            return r;
        }

        /// <summary>
        /// The first round is free: recoil is rounds minus one, minus RC and, when
        /// additionalRCactive, minus RcAdditional, floored at 0 before any doubling. Example: 6
        /// rounds, RC 2, RcAdditional 1 gives 6 - 1 - 2 - 1 = 2, doubled to 4 for a machine gun or
        /// assault cannon.
        /// </summary>
        public int calcRecoil(int bulletsShotThisRound, bool additionalRCactive = true) {
            int recoil = bulletsShotThisRound - 1;
            recoil -= this.RC;
            if (additionalRCactive) {
                recoil -= this.RcAdditional;
            }
            if (recoil < 0) {
                recoil = 0;
            }
            // The switch uses Type, not RangeType. Shotguns double only in BurstFire or FullAuto;
            // every other type, ExoticRangedWeapon included, keeps the value.
            switch (this.m_type) {
                case Weapon.WeaponType.Shotgun:
                case Weapon.WeaponType.ShotgunFlechette:
                    if ((this.CurrentFireMode == Weapon.FireModeFlag.BurstFire) || (this.CurrentFireMode == Weapon.FireModeFlag.FullAuto)) {
                        recoil *= 2;
                    }
                    break;

                case Weapon.WeaponType.ExoticRangedWeapon:
                    break;

                case Weapon.WeaponType.LightMachineGun:
                case Weapon.WeaponType.MediumMachineGun:
                case Weapon.WeaponType.HeavyMachineGun:
                case Weapon.WeaponType.AssaultCannon:
                    recoil *= 2;
                    break;

                default:
                    break;
            }
            return recoil;
        }

        /// <summary>
        /// Removes bits with AND NOT; the current mode is not checked and may remain set to a mode
        /// no longer offered.
        /// </summary>
        public void clearFireMode(Weapon.FireModeFlag mode) {
            this.m_fireModes &= ~mode;
        }

        public void clearModification(Weapon.SpecialModificationFlag mode) {
            this.m_modifications &= ~mode;
        }

        /// <summary>
        /// Lists offered modes in the fixed order SS, SA, BF, FA separated by spaces and then drops
        /// the trailing space; SA plus BF gives "SA BF", an empty mask gives an empty string.
        /// </summary>
        public string getFireModeString() {
            string r = "";
            if (this.hasFireMode(Weapon.FireModeFlag.SingleShot)) {
                r = r + "SS ";
            }
            if (this.hasFireMode(Weapon.FireModeFlag.SemiAutomatic)) {
                r = r + "SA ";
            }
            if (this.hasFireMode(Weapon.FireModeFlag.BurstFire)) {
                r = r + "BF ";
            }
            if (this.hasFireMode(Weapon.FireModeFlag.FullAuto)) {
                r = r + "FA ";
            }
            return (r.Length > 0) ? r.Substring(0, r.Length - 1) : r;
        }

        /// <summary>
        /// Maps exactly one fire mode to its abbreviation; NONE or a combination of bits returns
        /// null, not an empty string.
        /// </summary>
        public static string getSingleFireModeString(Weapon.FireModeFlag mode) {
            switch (mode) {
                case Weapon.FireModeFlag.SingleShot:
                    return "SS";

                case Weapon.FireModeFlag.SemiAutomatic:
                    return "SA";

                case Weapon.FireModeFlag.BurstFire:
                    return "BF";

                case Weapon.FireModeFlag.FullAuto:
                    return "FA";
            }
            return null;
        }

        /// <summary>
        /// Localized counterpart of getSingleFireModeString, with the same null result for NONE or
        /// combined values.
        /// </summary>
        public static string getSingleFireModeLocalizedString(Weapon.FireModeFlag mode) {
            switch (mode) {
                case Weapon.FireModeFlag.SingleShot:
                    return Messages.FireMode_SS;

                case Weapon.FireModeFlag.SemiAutomatic:
                    return Messages.FireMode_SA;

                case Weapon.FireModeFlag.BurstFire:
                    return Messages.FireMode_BF;

                case Weapon.FireModeFlag.FullAuto:
                    return Messages.FireMode_FA;
            }
            return null;
        }

        public Weapon.FireModeFlag getFireModes() {
            return this.m_fireModes;
        }

        /// <summary>
        /// Builds "Name [DV pool, AP] loaded/size ammoName" from the ammunition-adjusted getters.
        /// The format {0:+0;-0;0} prints positive AP with a plus sign, negative with a minus and
        /// zero as plain 0, so 3 becomes +3 and -2 stays -2.
        /// </summary>
        public string getFullQualifiedName() {
            string poolTypeName = Messages.DvTypePhysical;
            string apMod = string.Format("{0:+0;-0;0}", AP);
            if (!IsPhysical) {
                poolTypeName = Messages.DvTypeStun;
            }

            // The pool label starts as physical or stun and can gain one suffix for flechette or
            // electrical damage; Damage holds a single value, so at most one suffix applies.
            if (Damage == DamageType.FlechetteOnly) {
                poolTypeName += Messages.DvSuffixFlechette;
            }

            if (Damage == DamageType.Electrical) {
                poolTypeName += Messages.DvSuffixElectrical;
            }

            // For these four damage types the numeric AP text is replaced by the ApMinusHalf
            // message, whatever AP holds.
            if (Damage == DamageType.Electrical || Damage == DamageType.Chemical || Damage == DamageType.Fire || Damage == DamageType.Laser) {
                apMod = Messages.ApMinusHalf;
            }

            // The ammo part, with its leading space, appears only while a stock is linked; without
            // one the text ends at the closing bracket.
            string ammoStatus = "";
            if (ammoInUse() != null) {
                ammoStatus = string.Format(" {0}/{1} {2}", RemainingAmmo, AmmoSize, ammoInUse().Name);
            }

            return string.Format("{0} [{1}{2}, {3}]{4}", Name, DV, poolTypeName, apMod, ammoStatus);
        }

        /// <summary>
        /// Compares the distance with the SHORT minimum and then with the inclusive upper bounds in
        /// increasing order, returning the first class that fits. With assault rifle bounds 0, 50,
        /// 150, 350, 550, a distance of 200 is FAR, 550 is EXTREME and 551 is UNREACHABLE.
        /// wieldingChar is only dereferenced for Strength-based rows.
        /// </summary>
        public Weapon.Range getRangeClass(uint distance, Character wieldingChar) {
            Weapon.Range r = Weapon.Range.UNKNOWN;
            if (distance < this.getLowerRangeBound(Weapon.Range.SHORT, wieldingChar)) {
                return Weapon.Range.TOO_SHORT;
            }
            if (distance <= this.getUpperRangeBound(Weapon.Range.SHORT, wieldingChar)) {
                return Weapon.Range.SHORT;
            }
            if (distance <= this.getUpperRangeBound(Weapon.Range.MEDIUM, wieldingChar)) {
                return Weapon.Range.MEDIUM;
            }
            if (distance <= this.getUpperRangeBound(Weapon.Range.FAR, wieldingChar)) {
                return Weapon.Range.FAR;
            }
            if (distance <= this.getUpperRangeBound(Weapon.Range.EXTREME, wieldingChar)) {
                return Weapon.Range.EXTREME;
            }
            return Weapon.Range.UNREACHABLE;
        }

        /// <summary>
        /// Maps Type, not RangeType, to an English skill name and translates it; UNKNOWN and
        /// BORDER_ARSENAL_2070 match no case and give an empty string.
        /// </summary>
        public string getRequiredSkillName() {
            string r = "";
            switch (this.Type) {
                case Weapon.WeaponType.Blade:
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Blades");
                    break;

                case Weapon.WeaponType.Clubs:
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Clubs");
                    break;

                case Weapon.WeaponType.ExoticMeleeWeapon:
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Exotic Melee Weapon");
                    break;

                case Weapon.WeaponType.Unarmed:
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Unarmed Combat");
                    break;

                case Weapon.WeaponType.Bow:
                case Weapon.WeaponType.LightCrossbow:
                case Weapon.WeaponType.MediumCrossbow:
                case Weapon.WeaponType.HeavyCrossbow:
                case Weapon.WeaponType.PistolCrossbow: 
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Archery");
                    break;

                case Weapon.WeaponType.Throwing:
                case Weapon.WeaponType.Shuriken:
                case Weapon.WeaponType.ThrownGrenade:
                case Weapon.WeaponType.AerodynamicGrenade:
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Throwing Weapons");
                    break;

                case Weapon.WeaponType.Taser:
                case Weapon.WeaponType.HoldOut:
                case Weapon.WeaponType.LightPistol:
                case Weapon.WeaponType.HeavyPistol:
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Pistols");
                    break;

                case Weapon.WeaponType.MachinePistol:
                case Weapon.WeaponType.SubmachineGun:
                case Weapon.WeaponType.AssaultRifle:
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Automatics");
                    break;

                case Weapon.WeaponType.SportRifle:
                case Weapon.WeaponType.SniperRifle:
                case Weapon.WeaponType.Shotgun:
                case Weapon.WeaponType.ShotgunFlechette:
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Longarms");
                    break;

                case Weapon.WeaponType.ExoticRangedWeapon:
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Exotic Ranged Weapon");
                    break;

                case Weapon.WeaponType.LightMachineGun:
                case Weapon.WeaponType.MediumMachineGun:
                case Weapon.WeaponType.HeavyMachineGun:
                case Weapon.WeaponType.AssaultCannon:
                case Weapon.WeaponType.GrenadeLauncher:
                case Weapon.WeaponType.MissileLauncher:
                case Weapon.WeaponType.Mortar:
                case Weapon.WeaponType.Ballista:
                    r = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale("Heavy Weapons");
                    break;
            }
            return r;
        }

        /// <summary>
        /// True when every bit of mode is offered, so NONE is always true and ALL only when all
        /// four modes are.
        /// </summary>
        public bool hasFireMode(Weapon.FireModeFlag mode) {
            return ((this.m_fireModes & mode) == mode);
        }

        /// <summary>
        /// Counts each of the four single modes that is offered, giving 0 to 4.
        /// </summary>
        public int numFireModes() {
            int count = 0;
            if (this.hasFireMode(Weapon.FireModeFlag.SingleShot)) {
                count++;
            }
            if (this.hasFireMode(Weapon.FireModeFlag.SemiAutomatic)) {
                count++;
            }
            if (this.hasFireMode(Weapon.FireModeFlag.BurstFire)) {
                count++;
            }
            if (this.hasFireMode(Weapon.FireModeFlag.FullAuto)) {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Same all-bits test as hasFireMode, so NONE always returns true; hasSomeModifications
        /// answers whether any bit is set.
        /// </summary>
        public bool hasModification(Weapon.SpecialModificationFlag mode) {
            return ((this.m_modifications & mode) == mode);
        }

        public bool hasSomeModifications() {
            return (this.m_modifications != Weapon.SpecialModificationFlag.NONE);
        }

        /// <summary>
        /// Values outside the seven defined members return an empty string.
        /// </summary>
        public static string nameFromAmmunition(Weapon.AmmunitionType type) {
            Weapon.AmmunitionType type2 = type;
            switch (type2) {
                case Weapon.AmmunitionType.BreakAction:
                    return Messages.AmmunitionType_BreakAction;

                case Weapon.AmmunitionType.Clip:
                    return Messages.AmmunitionType_Clip;

                case Weapon.AmmunitionType.Cylinder:
                    return Messages.AmmunitionType_Cylinder;

                case Weapon.AmmunitionType.MuzzleLoader:
                    return Messages.AmmunitionType_MuzzleLoader;

                case Weapon.AmmunitionType.InternalMagazine:
                    return Messages.AmmunitionType_InternalMagazine;

                case Weapon.AmmunitionType.Belt:
                    return Messages.AmmunitionType_Belt;

                case Weapon.AmmunitionType.Drum:
                    return Messages.AmmunitionType_Drum;
            }
            return "";
        }

        /// <summary>
        /// Short-label counterpart of nameFromAmmunition, with the same empty result for undefined
        /// values.
        /// </summary>
        public static string shortNameFromAmmunition(Weapon.AmmunitionType type) {
            switch (type) {
                case Weapon.AmmunitionType.BreakAction:
                    return Messages.AmmunitionTypeShort_BreakAction;

                case Weapon.AmmunitionType.Clip:
                    return Messages.AmmunitionTypeShort_Clip;

                case Weapon.AmmunitionType.Cylinder:
                    return Messages.AmmunitionTypeShort_Cylinder;

                case Weapon.AmmunitionType.MuzzleLoader:
                    return Messages.AmmunitionTypeShort_MuzzleLoader;

                case Weapon.AmmunitionType.InternalMagazine:
                    return Messages.AmmunitionTypeShort_InternalMagazine;

                case Weapon.AmmunitionType.Belt:
                    return Messages.AmmunitionTypeShort_Belt;

                case Weapon.AmmunitionType.Drum:
                    return Messages.AmmunitionTypeShort_Drum;
            }
            return "";
        }

        /// <summary>
        /// The marker values BEGIN_ARSENAL and END_ARSENAL, like undefined values, return an empty
        /// string.
        /// </summary>
        public static string nameFromDamageType(Weapon.DamageType type) {
            Weapon.DamageType type2 = type;
            switch (type2) {
                case Weapon.DamageType.Bullets:
                    return Messages.DamageType_Bullets;

                case Weapon.DamageType.FlechetteOnly:
                    return Messages.DamageType_FlechetteOnly;

                case Weapon.DamageType.Blunt:
                    return Messages.DamageType_Blunt;

                case Weapon.DamageType.Explosives:
                    return Messages.DamageType_Explosives;

                case Weapon.DamageType.Chemical:
                    return Messages.DamageType_Chemical;

                case Weapon.DamageType.Fire:
                    return Messages.DamageType_Fire;

                case Weapon.DamageType.Electrical:
                    return Messages.DamageType_Electrical;

                case Weapon.DamageType.Laser:
                    return Messages.DamageType_Laser;

                case Weapon.DamageType.Gauss:
                    return Messages.DamageType_Gauss;
            }
            return "";
        }

        /// <summary>
        /// Returns an empty string for types without an entry, that is UNKNOWN and
        /// BORDER_ARSENAL_2070.
        /// </summary>
        public static string nameFromTypeEnglish(Weapon.WeaponType w) {
            if (typeNamesEnglish.ContainsKey(w)) {
                return (string)Weapon.typeNamesEnglish[w];
            }
            return "";
        }

        /// <summary>
        /// Localized counterpart of nameFromTypeEnglish; the helper classes below display through
        /// it.
        /// </summary>
        public static string nameFromTypeLocale(Weapon.WeaponType w) {
            if (typeNamesLocale.ContainsKey(w)) {
                return (string)Weapon.typeNamesLocale[w];
            }
            return "";
        }

        /// <summary>
        /// SHORT's lower bound is column 0; for fixed-distance rows MEDIUM, FAR and EXTREME start
        /// one above the previous class's upper bound, e.g. 51, 151 and 351 for an assault rifle.
        /// Range values other than these four give 0.
        /// </summary>
        public uint getLowerRangeBound(Weapon.Range rangeClass, Character wieldingChar) {
            uint bound = 0;
            switch (rangeClass) {
                case Weapon.Range.SHORT:
                    bound = Weapon.rangeBounds[(uint)this.m_rangeType, 0];
                    break;
                case Weapon.Range.MEDIUM:
                    bound = Weapon.rangeBounds[(uint)this.m_rangeType, 1] + 1;
                    break;
                case Weapon.Range.FAR:
                    bound = Weapon.rangeBounds[(uint)this.m_rangeType, 2] + 1;
                    break;
                case Weapon.Range.EXTREME:
                    bound = Weapon.rangeBounds[(uint)this.m_rangeType, 3] + 1;
                    break;
            }
            // Strength-based entries become multiplier times the wielder's STR; this needs a
            // non-null wieldingChar, which fixed-distance rows never touch.
            if (bound >= rangeSpecialRange) {
                bound = (bound - rangeSpecialRange) * ((uint)wieldingChar.getAttributeValue(Actors.Attribute.Type.STR));
            }
            return bound;
        }

        /// <summary>
        /// Returns the inclusive upper bound of the class from columns 1 to 4, converting
        /// Strength-based entries the same way; classes outside SHORT to EXTREME give 0. With STR 5
        /// a shuriken's EXTREME bound is 7 * 5 = 35.
        /// </summary>
        public uint getUpperRangeBound(Weapon.Range rangeClass, Character wieldingChar) {
            uint bound = 0;
            switch (rangeClass) {
                case Weapon.Range.SHORT:
                    bound = Weapon.rangeBounds[(uint)this.m_rangeType, 1];
                    break;
                case Weapon.Range.MEDIUM:
                    bound = Weapon.rangeBounds[(uint)this.m_rangeType, 2];
                    break;
                case Weapon.Range.FAR:
                    bound = Weapon.rangeBounds[(uint)this.m_rangeType, 3];
                    break;
                case Weapon.Range.EXTREME:
                    bound = Weapon.rangeBounds[(uint)this.m_rangeType, 4];
                    break;
            }
            if (bound >= rangeSpecialRange) {
                bound = (bound - rangeSpecialRange) * ((uint)wieldingChar.getAttributeValue(Actors.Attribute.Type.STR));
            }
            return bound;
        }

        /// <summary>
        /// Tops the magazine up to AmmoSize, limited by the stock, without deducting from that
        /// stock; only shoot reduces it. Example: size 30 with 12 rounds in stock loads 12.
        /// </summary>
        public bool reload() {
            return this.setRemainingAmmo(this.AmmoSize);
        }

        /// <summary>
        /// Fires at most the requested rounds, limited by the loaded count and by the linked stock,
        /// and deducts the fired number from both. Example: 10 requested with 4 loaded fires 4.
        /// Without a linked stock only the loaded count limits and is reduced.
        /// </summary>
        public int shoot(int numberOfBullets) {
            int bulletsToReduce = numberOfBullets;
            if (this.RemainingAmmo < bulletsToReduce) {
                bulletsToReduce = this.RemainingAmmo;
            }
            if ((this.m_linkedAmmo != null) && (this.m_linkedAmmo.Amount < bulletsToReduce)) {
                bulletsToReduce = this.m_linkedAmmo.Amount;
            }
            this.RemainingAmmo -= bulletsToReduce;
            if (this.m_linkedAmmo != null) {
                Ammunition m_linkedAmmo = this.m_linkedAmmo;
                m_linkedAmmo.Amount -= bulletsToReduce;
            }
            return bulletsToReduce;
        }

        /// <summary>
        /// Turns an attack mode into a round count (1, 3, 6, 10, 20, or 12 for the HV full bursts)
        /// and fires it without consulting canShoot. The result is the number actually fired, which
        /// can be smaller, and 0 for an undefined mode.
        /// </summary>
        public int shoot(Weapon.AttackMode mode) {
            switch (mode) {
                case Weapon.AttackMode.SingleShot:
                    return this.shoot(1);

                case Weapon.AttackMode.NarrowBurst:
                case Weapon.AttackMode.WideBurst:
                    return this.shoot(3);

                case Weapon.AttackMode.NarrowLongBurst:
                case Weapon.AttackMode.WideLongBurst:
                    return this.shoot(6);

                case Weapon.AttackMode.NarrowFullBurst:
                case Weapon.AttackMode.WideFullBurst:
                    return this.shoot(10);

                case Weapon.AttackMode.SuppressiveFire:
                    return this.shoot(20);

                case Weapon.AttackMode.HVNarrowFullBurst:
                case Weapon.AttackMode.HVWideFullBurst:
                    return this.shoot(12);
            }
            return 0;
        }

        /// <summary>
        /// Sets the loaded count to amount, clamped to AmmoSize and to the stock's Amount. It
        /// returns false and changes nothing when no stock is linked or the stock is empty; true
        /// means the count was set, possibly lower than requested.
        /// </summary>
        public bool setRemainingAmmo(int amount) {
            if (this.m_linkedAmmo == null) {
                return false;
            }
            if (this.m_linkedAmmo.Amount <= 0) {
                return false;
            }
            int newAmmo = amount;
            if (this.AmmoSize < newAmmo) {
                newAmmo = this.AmmoSize;
            }
            if (this.m_linkedAmmo.Amount < newAmmo) {
                newAmmo = this.m_linkedAmmo.Amount;
            }
            this.RemainingAmmo = newAmmo;
            return true;
        }

        /// <summary>
        /// Replaces the whole offered mask without adjusting the current mode.
        /// </summary>
        public void setFireModes(Weapon.FireModeFlag modes) {
            this.m_fireModes = modes;
        }

        public override string ToString() {
            return this.getFullQualifiedName();
        }

        /// <summary>
        /// Strips every space and parses the rest case-insensitively against the member names, so
        /// "assault rifle" becomes AssaultRifle. Enum.Parse also accepts numeric text, so "5" gives
        /// Bow. Parse failures are swallowed and leave UNKNOWN; a null name throws from Trim.
        /// </summary>
        public static Weapon.WeaponType typeFromEnglishString(string name) {
            string typeString = string.Concat(name.Trim().Split(new char[] { ' ' }));
            Weapon.WeaponType r = Weapon.WeaponType.UNKNOWN;
            try {
                r = (Weapon.WeaponType)Enum.Parse(typeof(Weapon.WeaponType), typeString, true);
            }
            catch {
            }
            // If parsing left UNKNOWN, the untrimmed input is compared exactly, case included,
            // with the English display names of three types.
            if (r == Weapon.WeaponType.UNKNOWN) {
                if (name == (string)Weapon.typeNamesEnglish[Weapon.WeaponType.HoldOut]) {
                    r = Weapon.WeaponType.HoldOut;
                }
                if (name == (string)Weapon.typeNamesEnglish[Weapon.WeaponType.SportRifle]) {
                    r = Weapon.WeaponType.SportRifle;
                }
                if (name == (string)Weapon.typeNamesEnglish[Weapon.WeaponType.ShotgunFlechette]) {
                    r = Weapon.WeaponType.ShotgunFlechette;
                }
            }
            return r;
        }

        /// <summary>
        /// Wraps a WeaponType so that ToString yields its localized name; the wrapped value stays
        /// readable through the public field t.
        /// </summary>
        public class WeaponTypeHelper {
            public Weapon.WeaponType t;

            public WeaponTypeHelper(Weapon.WeaponType _t) {
                this.t = _t;
            }

            public override string ToString() {
                return Weapon.nameFromTypeLocale(this.t);
            }
        }

        /// <summary>
        /// Same wrapper pattern for DamageType, displaying through nameFromDamageType.
        /// </summary>
        public class DamageTypeHelper {
            public Weapon.DamageType t;

            public DamageTypeHelper(Weapon.DamageType _t) {
                this.t = _t;
            }

            public override string ToString() {
                return Weapon.nameFromDamageType(this.t);
            }
        }

        /// <summary>
        /// Same wrapper pattern for AmmunitionType, displaying through nameFromAmmunition.
        /// </summary>
        public class AmmunitionTypeHelper {
            public Weapon.AmmunitionType t;

            public AmmunitionTypeHelper(Weapon.AmmunitionType _t) {
                this.t = _t;
            }

            public override string ToString() {
                return Weapon.nameFromAmmunition(this.t);
            }
        }

        /// <summary>
        /// Members are listed out of numeric order; the values run from 0 to 6.
        /// </summary>
        public enum AmmunitionType : byte {
            BreakAction = 0,
            Belt = 5,
            Clip = 1,
            Cylinder = 2,
            Drum = 6,
            InternalMagazine = 4,
            MuzzleLoader = 3
        }
        /// <summary>
        /// Four single-bit modes plus combinations: ALL is 1|2|4|8, HM_SM is 2|4 (SemiAutomatic and
        /// BurstFire), and HM_SM_AM and HSA share 14, which is 2|4|8.
        /// </summary>
        [Flags]
        public enum FireModeFlag : byte {
            ALL = 15,
            FullAuto = 8,
            HM_SM = 6,
            HM_SM_AM = 14,
            HSA = 14,
            NONE = 0,
            SemiAutomatic = 2,
            BurstFire = 4,
            SingleShot = 1
        }
        /// <summary>
        /// ALL is 0xffff, covering the five defined bits and undefined ones too, so
        /// hasModification(ALL) is true only when all sixteen bits are set.
        /// </summary>
        [Flags]
        public enum SpecialModificationFlag {
            ALL = 0xffff,
            Airburst = 1,
            LaserSight = 4,
            NONE = 0,
            Scope = 2,
            Smartgun = 8,
            SpeedLoader = 0x10
        }
        /// <summary>
        /// The numeric values double as rangeBounds row indices and run without gaps from 0 to 34;
        /// BORDER_ARSENAL_2070 has no name, range or skill entry.
        /// </summary>
        public enum WeaponType : byte {
            AerodynamicGrenade = 12,
            AssaultCannon = 0x1c,
            AssaultRifle = 0x13,
            Ballista = 0x21,
            BORDER_ARSENAL_2070 = 0x1f,
            HeavyCrossbow = 8,
            Shotgun = 0x16,
            SniperRifle = 0x15,
            HeavyPistol = 0x10,
            Bow = 5,
            Clubs = 2,
            ExoticMeleeWeapon = 3,
            ExoticRangedWeapon = 0x18,
            LightCrossbow = 6,
            GrenadeLauncher = 0x1d,
            HeavyMachineGun = 0x1b,
            HoldOut = 14,
            Mortar = 0x20,
            MediumCrossbow = 7,
            MediumMachineGun = 0x1a,
            LightPistol = 15,
            LightMachineGun = 0x19,
            MachinePistol = 0x11,
            MissileLauncher = 30,
            Shuriken = 10,
            SubmachineGun = 0x12,
            Taser = 13,
            Throwing = 9,
            ThrownGrenade = 11,
            SportRifle = 20,
            PistolCrossbow = 34,
            Unarmed = 4,
            Blade = 1,
            UNKNOWN = 0,
            ShotgunFlechette = 0x17
        }

        /// <summary>
        /// Round counts per mode are set in shoot(AttackMode), and the modes allowed per fire mode
        /// in canShoot.
        /// </summary>
        public enum AttackMode : byte {
            SingleShot = 0,
            NarrowBurst = 1,
            WideBurst = 2,
            NarrowLongBurst = 3,
            WideLongBurst = 4,
            NarrowFullBurst = 5,
            WideFullBurst = 6,
            SuppressiveFire = 7,
            HVNarrowFullBurst = 8,
            HVWideFullBurst = 9
        }

        /// <summary>
        /// BEGIN_ARSENAL and END_ARSENAL are markers that the Damage setter rejects and that have
        /// no display name.
        /// </summary>
        public enum DamageType : byte {
            Bullets = 0,
            Blunt = 2,
            Chemical = 4,
            Electrical = 6,
            Explosives = 3,
            Fire = 5,
            FlechetteOnly = 1,
            BEGIN_ARSENAL = 7,
            Laser = 8,
            Gauss = 9,
            END_ARSENAL = 10
        }

        /// <summary>
        /// Classes are ordered by distance; getRangeClass returns TOO_SHORT, SHORT to EXTREME or
        /// UNREACHABLE, never UNKNOWN or MELEE.
        /// </summary>
        public enum Range : byte {
            UNKNOWN = 0,
            TOO_SHORT = 1,
            MELEE = 2,
            SHORT = 3,
            MEDIUM = 4,
            FAR = 5,
            EXTREME = 6,
            UNREACHABLE = 7,
        }
    }
}
