using System;
using System.Text;

namespace Squad_Manager
{
    #region Weapon Class

    /// <summary>
    /// This class describes a generic weapon
    /// </summary>
    /// <remarks>Please use the provided Getter and Setter Methods to access Member Variables!</remarks>
    public class Weapon
    {
        /// <summary>
        /// This enum describes what type of weapon this is
        /// </summary>
        public enum WeaponType
        {
            Blade = 1,          // blades (knives)
            Clubs,              // clubs (blackjack)
            ExoticMeleeWeapon,  // exotic melee weapons (monowhip)
            Unarmed,            // unarmed weapond (boxing gloves)
            Bow,                // bows
            LightCrossbow,      // light crossbows
            MediumCrossbow,     // medium crossbows
            HeavyCrossbow,      // heavy crossbows
            Throwing,           // throwing weapons (throwing knives)
            Shuriken,           // shurikens
            ThrownGrenade,      // thrown grenades (aggresive grenades/smoking grenades)
            AerodynamicGrenade, // aerodynamic grenades
            Taser,              // shock weapons
            HoldOut,            // hold-out pistols (hideout pistols)
            LightPistol,        // light pistols
            HeavyPistol,        // heavy pistols
            MachinePistol,      // machine pistols
            SubmachineGun,      // submachine guns
            AssaultRifle,       // assault rifles
            SportRifle,         // sporting rifles
            SniperRifle,        // sniper rifles
            Shotgun,            // shotguns
            ShotgunFlechette,   // the same as a shotgun, but the fourth damage category is meaningless here
            ExoticRangedWeapon, // exotic ranged weapons
            LightMachineGun,    // light machine guns
            MediumMachineGun,   // medium machine guns
            HeavyMachineGun,    // heavy machine guns
            AssaultCannon,      // assault cannons
            GrenadeLauncher,    // grenade launchers
            MissileLauncher,    // missile launchers
            UNKNOWN = 0
        };

        /// <summary>
        /// The class is used to have a ToString-method extended with a translator call 
        /// </summary>
        public class WeaponTypeHelper
        {
            public WeaponType t;
            public WeaponTypeHelper(WeaponType _t) { t = _t; }
            public override string ToString() { return TranslatorLib.Translator.EnglishToGerman(nameFromType(t)); }
        }
        /// <summary>
        /// This method enables some kind of ToString-Method for the WeaponType-Enum, because printing the raw enum list produces
        /// ugly results.. }:-E}
        /// </summary>
        /// <param name="type"><see cref="enum WeaponType"/></param>
        /// <returns>The string repesentation of the given weapon type</returns>
        public static string nameFromType(WeaponType type)
        {
            string retVal = null;
            retVal = "";
            switch (type)
            {
                case WeaponType.ExoticMeleeWeapon:
                    retVal = "Exotic Melee Weapon";
                    break;
                case WeaponType.LightCrossbow:
                    retVal = "Light Crossbow";
                    break;
                case WeaponType.MediumCrossbow:
                    retVal = "Medium Crossbow";
                    break;
                case WeaponType.HeavyCrossbow:
                    retVal = "Heavy Crossbow";
                    break;
                case WeaponType.ThrownGrenade:
                    retVal = "Thrown Grenade";
                    break;
                case WeaponType.AerodynamicGrenade:
                    retVal = "Aerodynamic Grenade";
                    break;
                case WeaponType.HoldOut:
                    retVal = "Hold-Out Pistol";
                    break;
                case WeaponType.LightPistol:
                    retVal = "Light Pistol";
                    break;
                case WeaponType.HeavyPistol:
                    retVal = "Heavy Pistol";
                    break;
                case WeaponType.MachinePistol:
                    retVal = "Machine Pistol";
                    break;
                case WeaponType.SubmachineGun:
                    retVal = "Submachine Gun";
                    break;
                case WeaponType.AssaultRifle:
                    retVal = "Assault Rifle";
                    break;
                case WeaponType.SportRifle:
                    retVal = "Sporting Rifle";
                    break;
                case WeaponType.SniperRifle:
                    retVal = "Sniper Rifle";
                    break;
                case WeaponType.ShotgunFlechette:
                    retVal = "Shotgun (Flechette)";
                    break;
                case WeaponType.ExoticRangedWeapon:
                    retVal = "Exotic Ranged Weapon";
                    break;
                case WeaponType.LightMachineGun:
                    retVal = "Light Machine Gun";
                    break;
                case WeaponType.MediumMachineGun:
                    retVal = "Medium Machine Gun";
                    break;
                case WeaponType.HeavyMachineGun:
                    retVal = "Heavy Machine Gun";
                    break;
                case WeaponType.AssaultCannon:
                    retVal = "Assault Cannon";
                    break; 
                case WeaponType.GrenadeLauncher:
                    retVal = "Grenade Launcher";
                    break;
                case WeaponType.MissileLauncher:
                    retVal = "Missile Launcher";
                    break;
                default:
                    retVal = Enum.GetName(typeof(WeaponType), type);
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// This enum describes what damage type this weapon inflicts. 
        /// </summary>
        public enum DamageType
        {
            Bullets,        // Penetration
            FlechetteOnly,  // Penetration (only a less dangerous warning shot version)
            Blunt,          // B)unt
            Explosives,     // E)xplosive
            Chemical,       // C)hemical
            Fire,           // F)ire
            Electrical      // E)lectrical
        };

        /// <summary>
        /// The class is used to have a ToString-method extended with a translator call 
        /// </summary>
        public class DamageTypeHelper
        {
            public DamageType t;
            public DamageTypeHelper(DamageType _t) { t = _t; }
            public override string ToString() { return TranslatorLib.Translator.EnglishToGerman(nameFromDamageType(t)); }
        }
        /// <summary>
        /// This method enables some kind of ToString-Method for the DamageType-Enum, because printing the raw enum list produces
        /// ugly results.. }:-E}
        /// </summary>
        /// <param name="type"><see cref="enum DamageType"/></param>
        /// <returns>The string repesentation of the given weapon type</returns>
        public static string nameFromDamageType(DamageType type)
        {
            string retVal = null;
            retVal = "";
            switch (type)
            {
                case DamageType.FlechetteOnly:
                    retVal = "Flechette Only";
                    break;
                default:
                    retVal = Enum.GetName(typeof(DamageType), type);
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// This enum describes what range type this weapon belongs to
        /// </summary>
        public enum Range
        {
            UNKNOWN=0,
            TOO_SHORT,
            MELEE,
            SHORT,
            MEDIUM,
            FAR,
            EXTREME,
            UNREACHABLE
        };

        /// <summary>
        /// This enum describes what fire mode(s) this weapon supports
        /// </summary>
        [Flags]
        public enum FireModeFlag
        {
            NONE = 0,            // No fire mode selected
            SingleShot=1<<0,     // 1 Bullet / 1 Round
            SemiAutomatic=1<<1,  // 1 Bullet / 3 Rounds
            BurstFire=1<<2,      // 3-6 Bullets / 6 Rounds 
            FullAuto=1<<3,       // as many Bullets as the wielder likes :)
            HM_SM=0x6,           // Semiautomatic and Burstfire
            HM_SM_AM=0xE,        // Semiautomatic, Burstfire and FullAauto
            HSA=0xE,             // HM, SM and AM (for shotguns)
            ALL=0xf              // All available supported firemodes together
        };

        /// <summary>
        /// This enum describes what kind of special modifications are available to this weapon
        /// It is modeled with an or'able enum.
        /// </summary>
        [Flags]
        public enum SpecialModificationFlag
        {
            NONE = 0x0000,         // Means no modification is currently active
            Airburst = 0x0001,     // "Airburst function"
            Scope =    0x0002,     // "Rifle-Scope or Telescopic Sight"
            LaserSight=0x0004,     // "Laser Sight Device"
            Smartgun  =0x0008,     // "Smartgun Link"
            SpeedLoader=0x0010,    // "Speed loader" speeds up reloading
            ALL =       0xFFFF     // All available supported modifications together
        };

        /// <summary>
        /// This enum describes what kind of magazine/container is prepared to insert ammunition into 
        /// the weapon 
        /// </summary>
        public enum AmmunitionType
        {
            BreakAction, // "Break Action or Single Shot Weapon" 
            Clip,        // "Werfer / Clip"
            Drum,        // "Trommel / Drum"
            MuzzleLoader,// "Muzzle Loader / Muzzle Loading Weapon"
            InternalMagazine, // "Internal Magazine / Fixed Ammo Source"
            Belt         // "Belt"
        };        
        
        /// <summary>
        /// These static member variables contain the special range markers which are shared
        /// amongst all instances of this class. A bound at or above rangeSpecialRange is
        /// multiplied by the strength of the wielding character.
        /// </summary>
        protected static uint
            rangeSpecialRange,
            rangeSTRx1,
            rangeSTRx2,
            rangeSTRx3,
            rangeSTRx4,
            rangeSTRx5,
            rangeSTRx6,
            rangeSTRx7,
            rangeSTRx8,
            rangeSTRx9,
            rangeSTRx10,
            rangeSTRx15,
            rangeSTRx20,
            rangeSTRx25,
            rangeSTRx30,
            rangeSTRx35,
            rangeSTRx40,
            rangeSTRx45,
            rangeSTRx50,
            rangeSTRx55,
            rangeSTRx60;
        /// <summary>
        /// This static multidimensional member array contains the range bounderies for all supported
        /// weapon types in a matrix-like structure indexed by [<see cref="WeaponType"/>][<see cref="Range"/>]
        /// </summary>
        protected static uint[,] rangeBounds = null;

        /// <summary>
        /// The static constructor sets up the special range markers and the range table
        /// </summary>
        static Weapon()
        {
            rangeSpecialRange = 0xFFFF0000;
            rangeSTRx1 = rangeSpecialRange + 1;
            rangeSTRx2 = rangeSpecialRange + 2;
            rangeSTRx3 = rangeSpecialRange + 3;
            rangeSTRx4 = rangeSpecialRange + 4;
            rangeSTRx5 = rangeSpecialRange + 5;
            rangeSTRx6 = rangeSpecialRange + 6;
            rangeSTRx7 = rangeSpecialRange + 7;
            rangeSTRx8 = rangeSpecialRange + 8;
            rangeSTRx9 = rangeSpecialRange + 9;
            rangeSTRx10 = rangeSpecialRange + 10;
            rangeSTRx15 = rangeSpecialRange + 15;
            rangeSTRx20 = rangeSpecialRange + 20;
            rangeSTRx25 = rangeSpecialRange + 25;
            rangeSTRx30 = rangeSpecialRange + 30;
            rangeSTRx35 = rangeSpecialRange + 35;
            rangeSTRx40 = rangeSpecialRange + 40;
            rangeSTRx45 = rangeSpecialRange + 45;
            rangeSTRx50 = rangeSpecialRange + 50;
            rangeSTRx55 = rangeSpecialRange + 55;
            rangeSTRx60 = rangeSpecialRange + 60;

            rangeBounds = new uint[Enum.GetValues(typeof(WeaponType)).Length, 5];
            Array.Clear(rangeBounds, 0, rangeBounds.Length);

            setRangeBounds(WeaponType.Blade, 0, 1, 1, 1, 1);
            setRangeBounds(WeaponType.Clubs, 0, 1, 1, 1, 1);
            setRangeBounds(WeaponType.ExoticMeleeWeapon, 0, 1, 1, 1, 1);
            setRangeBounds(WeaponType.Unarmed, 0, 1, 1, 1, 1);
            setRangeBounds(WeaponType.Taser, 0, 5, 10, 15, 20);
            setRangeBounds(WeaponType.HoldOut, 0, 5, 15, 30, 50);
            setRangeBounds(WeaponType.LightPistol, 0, 5, 15, 30, 50);
            setRangeBounds(WeaponType.HeavyPistol, 0, 5, 20, 40, 60);
            setRangeBounds(WeaponType.MachinePistol, 0, 5, 15, 30, 50);
            setRangeBounds(WeaponType.SubmachineGun, 0, 10, 40, 80, 150);
            setRangeBounds(WeaponType.AssaultRifle, 0, 50, 150, 350, 550);
            setRangeBounds(WeaponType.ShotgunFlechette, 0, 10, 25, 40, 60);
            setRangeBounds(WeaponType.Shotgun, 0, 10, 40, 80, 150);
            setRangeBounds(WeaponType.SportRifle, 0, 100, 250, 500, 750);
            setRangeBounds(WeaponType.SniperRifle, 0, 150, 350, 800, 1500);
            setRangeBounds(WeaponType.LightMachineGun, 0, 75, 200, 400, 800);
            setRangeBounds(WeaponType.MediumMachineGun, 0, 80, 250, 750, 1200);
            setRangeBounds(WeaponType.HeavyMachineGun, 0, 80, 250, 750, 1200);
            setRangeBounds(WeaponType.AssaultCannon, 0, 100, 300, 750, 1500);
            setRangeBounds(WeaponType.GrenadeLauncher, 5, 50, 100, 150, 500);
            setRangeBounds(WeaponType.MissileLauncher, 20, 70, 150, 450, 1500);
            setRangeBounds(WeaponType.Bow, 0, rangeSTRx1, rangeSTRx10, rangeSTRx30, rangeSTRx60);
            setRangeBounds(WeaponType.LightCrossbow, 0, 6, 24, 60, 120);
            setRangeBounds(WeaponType.MediumCrossbow, 0, 9, 36, 90, 150);
            setRangeBounds(WeaponType.HeavyCrossbow, 0, 15, 45, 120, 180);
            setRangeBounds(WeaponType.Throwing, 0, rangeSTRx1, rangeSTRx2, rangeSTRx3, rangeSTRx5);
            setRangeBounds(WeaponType.Shuriken, 0, rangeSTRx1, rangeSTRx2, rangeSTRx5, rangeSTRx7);
            setRangeBounds(WeaponType.ThrownGrenade, 0, rangeSTRx2, rangeSTRx4, rangeSTRx6, rangeSTRx10);
            setRangeBounds(WeaponType.AerodynamicGrenade, 0, rangeSTRx2, rangeSTRx4, rangeSTRx8, rangeSTRx15);
        }

        /// <summary>
        /// This method fills one row of the range table
        /// </summary>
        /// <param name="type">The weapon type whose row is filled</param>
        /// <param name="lowerBound">The lower bound of the short range</param>
        /// <param name="shortBound">The upper bound of the short range</param>
        /// <param name="mediumBound">The upper bound of the medium range</param>
        /// <param name="farBound">The upper bound of the far range</param>
        /// <param name="extremeBound">The upper bound of the extreme range</param>
        private static void setRangeBounds(WeaponType type, uint lowerBound, uint shortBound, uint mediumBound, uint farBound, uint extremeBound)
        {
            int row = (int)type;
            rangeBounds[row, 0] = lowerBound;
            rangeBounds[row, 1] = shortBound;
            rangeBounds[row, 2] = mediumBound;
            rangeBounds[row, 3] = farBound;
            rangeBounds[row, 4] = extremeBound;
        }

        /// <summary>
        /// This method enables some kind of ToString-Method for the AmmunitionType-Enum, because printing the raw enum list produces
        /// ugly results.. }:-E}
        /// </summary>
        /// <param name="type"><see cref="enum AmmunitionType"/></param>
        /// <returns>The string repesentation of the given weapon type</returns>
        public static string nameFromAmmunition(AmmunitionType type)
        {
            string retVal = null;
            retVal = "";
            switch (type)
            {
                case AmmunitionType.BreakAction: retVal = "Break Action"; break;
                case AmmunitionType.Clip: retVal = "Clip"; break;
                case AmmunitionType.Drum: retVal = "Drum"; break;
                case AmmunitionType.MuzzleLoader: retVal = "Muzzle Loader"; break;
                case AmmunitionType.InternalMagazine: retVal = "Internal Magazine"; break;
                case AmmunitionType.Belt: retVal = "Belt"; break;
            }
            return retVal;
        }
        /// <summary>
        /// The class is used to have a ToString-method extended with a translator call 
        /// </summary>
        public class AmmunitionTypeHelper
        {
            public AmmunitionType t;
            public AmmunitionTypeHelper(AmmunitionType _t) { t = _t; }
            public override string ToString() { return TranslatorLib.Translator.EnglishToGerman(nameFromAmmunition(t)); }
        }
        /// <summary>
        /// This method enables some kind of ToString-Method for the AmmunitionType-Enum, because printing the raw enum list produces
        /// ugly results.. }:-E}
        /// </summary>
        /// <param name="type"><see cref="enum AmmunitionType"/></param>
        /// <returns>The string repesentation of the given weapon type</returns>
        public static string shortNameFromAmmunition(AmmunitionType type)
        {
            string retVal = null;
            retVal = "";
            switch (type)
            {
                case AmmunitionType.BreakAction:
                    retVal = "(b)";
                    break;
                case AmmunitionType.Clip:
                    retVal = "(c)";
                    break;
                case AmmunitionType.Drum:
                    retVal = "(d)";
                    break;
                case AmmunitionType.MuzzleLoader:
                    retVal = "(ml)";
                    break;
                case AmmunitionType.InternalMagazine:
                    retVal = "(m)";
                    break;
                case AmmunitionType.Belt:
                    retVal = "(belt)";
                    break;
            }
            return retVal;
        }
        
        private string m_name;
        private string m_comment;

        private int m_dv;
        private int m_ap;
        private int m_rc;
        private int m_rcAdditional;
        private int m_ammoSize;
        
        private bool m_isPhysical;
        private WeaponType m_type;
        private WeaponType m_rangeType;
        private DamageType m_damageType;
        private FireModeFlag m_fireModes;
        private AmmunitionType m_ammoType;
        private SpecialModificationFlag m_modifications;
        
        /// <summary>
        /// The weapon constructor
        /// </summary>
        /// <param name="name">The name of the weapon</param>
        /// <param name="DV">The damage any single shot causes</param>
        /// <param name="AP">The armour penetration any single shot has</param>
        /// <param name="isPhysical">True, if the damage is physical, false if stun</param>
        /// <param name="type">The weapon type, <see cref="type WeaponType" /></param>
        public Weapon(string name, int DV, int AP, bool isPhysical, WeaponType type)
        {
            m_name = name;
            m_comment = "";
            m_dv = DV;
            m_ap = AP;
            
            m_rc = 0;
            m_rcAdditional = 0;
            m_ammoSize = 10;

            m_isPhysical = isPhysical;
            m_type = type;
            m_rangeType = type;
            m_damageType = DamageType.Bullets;
            m_fireModes = FireModeFlag.SemiAutomatic;
            m_ammoType = AmmunitionType.Clip;
            m_modifications = SpecialModificationFlag.NONE;
        }

        /// <summary>
        /// This method returns the full qualified name of the weapon
        /// </summary>
        /// <remarks>This method should not be used directly, since it does not use a 
        /// StringBuilder class, but simple built-up strings.. }:-E}</remarks>
        /// <returns>The fully qualified weapon name</returns>        
        public string getFullQualifiedName()
        {
            string tmpAppendix = null;
            tmpAppendix = TranslatorLib.Translator.EnglishToGerman("P");
            if (!m_isPhysical)
            {
                tmpAppendix = TranslatorLib.Translator.EnglishToGerman("S");
            }
            string retVal = string.Format("{0} [{1}{2}, {3}]", new object[] { this.m_name, this.m_dv, tmpAppendix, this.m_ap });
            return retVal;
        }
 
        /// <summary>
        /// This method returns the range class for a given distance and the char wielding the weapon
        /// </summary>
        /// <param name="distance">The distance the wielder intends to fire at</param>
        /// <param name="wieldingChar">The character using the weapon</param>
        /// <returns>The <see cref="enum Range" />, which corresponds to the distance</returns>
        public Range getRangeClass(uint distance, Character wieldingChar) 
        {
            Range retVal = Range.UNKNOWN;
            if (distance < getLowerRangeBound(Range.SHORT, wieldingChar))
            {
                retVal = Range.TOO_SHORT;    
            }
            else if (distance <= (getUpperRangeBound(Range.SHORT,wieldingChar))) 
            {
                retVal = Range.SHORT;
            }
            else if (distance <= (getUpperRangeBound(Range.MEDIUM, wieldingChar)))
            {
                retVal = Range.MEDIUM;
            }
            else if (distance <= (getUpperRangeBound(Range.FAR, wieldingChar)))
            {
                retVal = Range.FAR;
            }
            else if (distance <= (getUpperRangeBound(Range.EXTREME, wieldingChar)))
            {
                retVal = Range.EXTREME;
            }
            else
            {
                retVal = Range.UNREACHABLE;
            }
            return retVal;
        }

        /// <summary>
        /// This method returns the lower bound of a given range class
        /// </summary>
        /// <param name="rangeClass">The given range class <see cref="enum Range" /></param>
        /// <param name="wieldingChar">The character using the weapon</param>
        /// <returns>The lower bound of the range class</returns>
        public uint getLowerRangeBound(Range rangeClass,Character wieldingChar)
        {
            uint retVal = 0;
            switch (rangeClass)
            {
                case Range.SHORT:
                    retVal = rangeBounds[(int)m_rangeType, 0];
                    break;
                case Range.MEDIUM:
                    retVal = rangeBounds[(int)m_rangeType, 1]+1;
                    break;
                case Range.FAR:
                    retVal = rangeBounds[(int)m_rangeType, 2]+1;
                    break;
                case Range.EXTREME:
                    retVal = rangeBounds[(int)m_rangeType, 3]+1;
                    break;
            }
            if (retVal >= rangeSpecialRange)
            {
                retVal = (retVal - rangeSpecialRange) * (uint)wieldingChar.getAttributeValue(Attribute.Type.STR);
            }
            return retVal;
        }

        /// <summary>
        /// This method returns the upper bound of a given range class
        /// </summary>
        /// <param name="rangeClass">The given range class <see cref="enum Range" /></param>
        /// <param name="wieldingChar">The character using the weapon</param>        
        /// <returns>The upper bound of the range class</returns>
        public uint getUpperRangeBound(Range rangeClass, Character wieldingChar)
        {
            uint retVal = 0;
            switch (rangeClass)
            {
                case Range.SHORT:
                    retVal = rangeBounds[(int)m_rangeType, 1];
                    break;
                case Range.MEDIUM:
                    retVal = rangeBounds[(int)m_rangeType, 2];
                    break;
                case Range.FAR:
                    retVal = rangeBounds[(int)m_rangeType, 3];
                    break;
                case Range.EXTREME:
                    retVal = rangeBounds[(int)m_rangeType, 4];
                    break;
            }
            if (retVal >= rangeSpecialRange)
            {
                retVal = (retVal - rangeSpecialRange) * (uint)wieldingChar.getAttributeValue(Attribute.Type.STR);
            }
            return retVal;
        }
                        
        /// <summary>
        /// This method returns the skill required to use this weapon
        /// </summary>
        /// <returns>The required skillname</returns>
        public string getRequiredSkillName()
        {
            string retVal = null;
            retVal = "";

            switch (m_type)
            {
                case WeaponType.Blade:
                    retVal = "Klingenwaffen";
                    break;
                case WeaponType.Clubs:
                    retVal = "Knüppel";
                    break;
                case WeaponType.ExoticMeleeWeapon:
                    retVal = "Exotische Nahkampfwaffe";
                    break;
                case WeaponType.Unarmed:
                    retVal = "Waffenloser Kampf";
                    break;
                case WeaponType.Bow:
                case WeaponType.LightCrossbow:
                case WeaponType.MediumCrossbow:
                case WeaponType.HeavyCrossbow:
                    retVal = "Projektilwaffen";
                    break;
                case WeaponType.Throwing:
                case WeaponType.Shuriken:
                case WeaponType.ThrownGrenade:
                case WeaponType.AerodynamicGrenade:
                    retVal = "Wurfwaffen";
                    break;
                case WeaponType.Taser:
                case WeaponType.HoldOut:
                case WeaponType.LightPistol:
                case WeaponType.HeavyPistol:
                    retVal = "Pistolen";
                    break;
                case WeaponType.MachinePistol:
                case WeaponType.SubmachineGun:
                case WeaponType.AssaultRifle:
                    retVal = "Schnellfeuerwaffen";
                    break;
                case WeaponType.SportRifle:
                case WeaponType.SniperRifle:
                case WeaponType.Shotgun:
                case WeaponType.ShotgunFlechette:
                    retVal = "Gewehre";
                    break;
                case WeaponType.ExoticRangedWeapon:
                    retVal = "Exotische Fernkampfwaffe";
                    break;
                case WeaponType.LightMachineGun:
                case WeaponType.MediumMachineGun:
                case WeaponType.HeavyMachineGun:
                case WeaponType.AssaultCannon:
                case WeaponType.GrenadeLauncher:
                case WeaponType.MissileLauncher:
                    retVal = "Schwere Waffen";
                    break;
            }

            return retVal;
        }

        // ########################## INLINE ACCESSORS

        /// <summary>
        /// This method may be used to to transform this instance into a string.
        /// </summary>
        /// <returns>A string describing this instance</returns>
        public override string ToString() { string retVal = getFullQualifiedName(); return retVal; }
        /// <summary>
        /// Getter / Setter for the name values
        /// </summary>
        public string Name { get { string retVal = m_name; return retVal; } set { m_name = value; } }
        /// <summary>
        /// Getter / Setter for the comment values
        /// </summary>
        public string Comment { get { string retVal = m_comment; return retVal; } set { m_comment = value; } }
        /// <summary>
        /// Getter / Setter for the DV values
        /// </summary>
        public int DV { get { int retVal = m_dv; return retVal; } set { if (value > 0) { m_dv = value; } } }
        /// <summary>
        /// Getter / Setter for the AP values
        /// </summary>
        public int AP { get { int retVal = m_ap; return retVal; } set { m_ap = value; } }
        /// <summary>
        /// Getter / Setter for the RC values
        /// </summary>
        public int RC { get { int retVal = m_rc; return retVal; } set { m_rc = value; } }
        /// <summary>
        /// Getter / Setter for the Additional RC values
        /// </summary>
        public int RcAdditional { get { int retVal = m_rcAdditional; return retVal; } set { if (value >= 0) { m_rcAdditional = value; } } }
        /// <summary>
        /// Getter / Setter for the AmmoSize values
        /// </summary>
        public int AmmoSize { get { int retVal = m_ammoSize; return retVal; } set { if (value > 0) { m_ammoSize = value; } } }
        /// <summary>
        /// Getter / Setter for the isPhysical values
        /// </summary>
        public bool IsPhysical { get { bool retVal = m_isPhysical; return retVal; } set { m_isPhysical = value; } }
        /// <summary>
        /// Getter / Setter for the type / rangeType values
        /// </summary>
        public WeaponType Type 
        {   get { WeaponType retVal = m_type; return retVal; } 
            set 
            { m_rangeType = value;
              m_type = value; } 
        }
        /// <summary>
        /// Getter / Setter for the rangeType (in case a weapon has multiple range types such as
        /// the grenade launcher
        /// </summary>
        public WeaponType RangeType { get { WeaponType retVal = m_rangeType; return retVal; } set { m_rangeType = value; } }
        /// <summary>
        /// Getter / Setter for the damageType values
        /// </summary>
        public DamageType Damage { get { DamageType retVal = m_damageType; return retVal; } set { m_damageType = value; } }
        /// <summary>
        /// Getter / Setter for the ammoType values
        /// </summary>
        public AmmunitionType AmmoType { get { AmmunitionType retVal = m_ammoType; return retVal; } set { m_ammoType = value; } }
        
        /// <summary>
        /// Setter for the firemodes, this method is needed to switch one firemode flag on
        /// or'ing it with the old flags
        /// </summary>
        /// <param name="mode">The flags to switch on</param>
        public void addFireMode(FireModeFlag mode) { m_fireModes = m_fireModes | mode;}
        /// <summary>
        /// Setter for the firemodes, this method is needed to switch one firemode flag off
        /// which shows up like ! (mode or _self)
        /// </summary>
        /// <param name="mode">The flags to switch off</param>
        public void clearFireMode(FireModeFlag mode) { m_fireModes = (m_fireModes & ~mode);}
        /// <summary>
        /// This method is usefull to test wether a a weapon has a given firemode
        /// </summary>
        /// <param name="mode">The weapon mode to listen for</param>
        /// <returns>True, if one weapon supports this mode</returns>
        public bool hasFireMode(FireModeFlag mode)        
        {
            bool retVal = ((this.m_fireModes & mode) == mode);
            return retVal;
        }
        /// <summary>
        /// This methos returns a string which describes all firemodes which this weapon
        /// supports
        /// </summary>
        /// <returns>The abbreviation which defines the firemodes. Each one is seperated by
        /// a space. SS = Single Shot, SA = Semi Automatic, BF = Burst Fire and
        /// FA = Full Auto</returns>
        public string getFireModeString()
        {
            string retVal = null;
            retVal = "";
            if ((m_fireModes & FireModeFlag.SingleShot) == FireModeFlag.SingleShot)
            {
                retVal = retVal + "SS ";
            }
            if ((m_fireModes & FireModeFlag.SemiAutomatic) == FireModeFlag.SemiAutomatic)
            {
                retVal = retVal + "SA ";
            }
            if ((m_fireModes & FireModeFlag.BurstFire) == FireModeFlag.BurstFire)
            {
                retVal = retVal + "BF ";
            }
            if ((m_fireModes & FireModeFlag.FullAuto) == FireModeFlag.FullAuto)
            {
                retVal = retVal + "FA ";
            }
            if (retVal.Length > 0)
            {
                retVal = retVal.Substring(0, retVal.Length - 1);
            }
            return retVal;
        }        
        /// <summary>
        /// Setter for the special modifications, this method is needed to switch one modification flag on
        /// or'ing it with the old flags
        /// </summary>
        /// <param name="mode">The flags to switch on</param>        
        public void addModification(SpecialModificationFlag mode) { m_modifications = m_modifications | mode; }
        /// <summary>
        /// Setter for the special modifications, this method is needed to switch one modification flag off
        /// which shows up like ! (mode or _self)
        /// </summary>
        /// <param name="mode">The flags to switch off</param>
        public void clearModification(SpecialModificationFlag mode) { m_modifications = (m_modifications & ~mode); }
        /// <summary>
        /// This method is usefull to test wether a a weapon has a given modification installed
        /// </summary>
        /// <param name="mode">The weapon mode to listen for</param>
        /// <returns>True, if one weapon supports this mode</returns>
        public bool hasModification(SpecialModificationFlag mode) { bool retVal = ((this.m_modifications & mode) == mode); return retVal; }
        /// <summary>
        /// This method is used to check wether this weapon has any special modifications built-in
        /// </summary>
        /// <returns>True, if the member variable for the modifications is different to 0</returns>
        public bool hasSomeModifications() { bool retVal = (this.m_modifications != SpecialModificationFlag.NONE); return retVal; }        
    }

    #endregion 
}
