/*
 * Represents one character: race-based attribute limits, physical and stun damage tracks with
 * overflow, edge, magic or resonance, skills, and gear lists for weapons, ammunition, armor and
 * commlinks. The static helpers turn Race and Awakened values into localized or English text and
 * compute each race's attribute maximums, which the constructors and the charRace setter use.
 * Damage always ends up in setDamage, either directly or through addDamage. setDamage clamps the
 * values, starts or ends overflow, moves the current initiative by the change in the wound
 * modifier and raises the events. startNewCombatTurn adds overflow boxes while the character is
 * not stabilized and rolls initiative through DicePoolServiceProvider. The gear and skill lists
 * stay null until their first add, and every getter treats null as empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Squad_Manager.Equipment;
using System.Windows.Forms;
using System.Drawing;
using Squad_Manager.UI;
using SquadManagerPluginInterfaces;

namespace Squad_Manager.Actors
{
    /// <summary>
    /// Builds on Actor, whose getPortrait, setCurrentIniAndPasses, getCurrentIni,
    /// getRemainingPasses and Invoke* notifiers are called throughout; the typed events declared
    /// near the end sit beside Actor's general change notification.
    /// </summary>
    public class Character : Actor
    {
        /// <summary>
        /// All content and inventory.
        /// </summary>
        protected List<Skill> m_skills;
        /// <summary>
        /// Like m_skills, the gear lists are created lazily by their add methods, so each accessor
        /// checks for null before touching them.
        /// </summary>
        protected List<Weapon> m_weapons;
        /// <summary>
        /// Changed only through the activeWeapon property, which raises OnWeaponsChange;
        /// removeWeapon clears it when the active weapon is removed.
        /// </summary>
        protected Weapon m_activeWeapon;
        /// <summary>
        /// Each entry is subscribed to OnAmountChanged in addAmmunition so that amount changes
        /// surface as OnWeaponsChange.
        /// </summary>
        protected List<Ammunition> m_ammos;
        /// <summary>
        /// Feeds getCurrentTotalArmor, getEncumbranceModifier and getCurrentArmorMod; only entries
        /// with IsActive set count in any of them.
        /// </summary>
        protected List<Armor> m_armors;
        /// <summary>
        /// Commlinks are stored without any event subscription or notification.
        /// </summary>
        protected List<Commlink> m_commlinks;

        /// <summary>
        /// Events. 
        /// </summary>
        private CharacterOverflowChangedEventHandler m_onOverflowChange;
        /// <summary>
        /// Private backing delegates for the custom events in the Events region; each raise site
        /// checks for null first, because a delegate with no subscribers is null.
        /// </summary>
        private CharacterDamageChangedEventHandler m_onDamageChange;
        private CharacterArmorChangedEventHandler m_onArmorChange;
        private CharacterEdgeChangedEventHandler m_onEdgeChange;
        private CharacterMetatypeChangedEventHandler m_onMetatypeChange;
        private CharacterMagicChangedEventHandler m_onMagicChange;
        private CharacterWeaponsChangedEventHandler m_onWeaponsChange;

        /// <summary>
        /// Values start at NORM = 0, which is also the default for an unset m_race field;
        /// getRaceMaximum and getPortraitExtended branch on these values.
        /// </summary>
        public enum Race : byte
        {
            NORM = 0,
            DWARF,
            ORK,
            ELF,
            TROLL
        }

        /// <summary>
        /// setMagicalStatus treats TECHONMANCER as the only resonance user; every other value
        /// except MUNDANE uses Magic.
        /// </summary>
        public enum Awakened : byte
        {
            MUNDANE = 0,
            ADEPT,
            MYSTIC_ADEPT,
            MAGICIAN,
            TECHONMANCER,
            ODDITY
        }

        /// <summary>
        /// Wraps a Race so that calling ToString on the wrapper object returns the localized
        /// metatype name instead of the enum identifier.
        /// </summary>
        public class RaceHelper
        {
            /// <summary>
            /// Public and mutable, so ToString always reflects the value currently stored here.
            /// </summary>
            public Race _r;
            public RaceHelper(Race r)
            {
                _r = r;
            }
            public override string ToString() { return raceToStringLocale(_r); }
        }

        /// <summary>
        /// Counterpart of RaceHelper for Awakened; its value is private and fixed at construction.
        /// </summary>
        public class AwakenedHelper
        {
            private Awakened _a;
            public AwakenedHelper(Awakened a)
            {
                _a = a;
            }
            public override string ToString() { return awakenedToStringLocale(_a); }
        }

        // Get race correct value for default base maximum 
        public static int getRaceMaximum(Race race, Attribute.Type attribute)
        {
            // Initiative has no table entry of its own: its maximum is the sum of the REA and INT
            // maximums, e.g. troll 6 + 5 = 11, dwarf 5 + 6 = 11, norm 6 + 6 = 12.
            if (attribute == Attribute.Type.INI)
            {
                return getRaceMaximum(race, Attribute.Type.REA) + getRaceMaximum(race, Attribute.Type.INT);
            }

            // Any attribute not named in a race's inner switch keeps 6; e.g. ELF CHA gives 8 but
            // ELF BOD gives 6, and EDG is 7 only for NORM. MAG and RES would also return 6 here,
            // but the constructors give those a fixed 12 instead.
            int improvedValue = 6;
            switch (race)
            {
                case Race.NORM:
                    if (attribute == Attribute.Type.EDG)
                    {
                        improvedValue = 7;
                    }
                    break;
                case Race.ORK:
                    switch (attribute)
                    {
                        case Attribute.Type.BOD:
                            improvedValue = 9;
                            break;
                        case Attribute.Type.STR:
                            improvedValue = 8;
                            break;
                        case Attribute.Type.CHA:
                            improvedValue = 5;
                            break;
                        case Attribute.Type.LOG:
                            improvedValue = 5;
                            break;
                    }
                    break;
                case Race.DWARF:
                    switch (attribute)
                    {
                        case Attribute.Type.BOD:
                            improvedValue = 7;
                            break;
                        case Attribute.Type.REA:
                            improvedValue = 5;
                            break;
                        case Attribute.Type.STR:
                            improvedValue = 8;
                            break;
                        case Attribute.Type.WIL:
                            improvedValue = 7;
                            break;
                    }
                    break;
                case Race.ELF:
                    switch (attribute)
                    {
                        case Attribute.Type.AGI:
                            improvedValue = 7;
                            break;
                        case Attribute.Type.CHA:
                            improvedValue = 8;
                            break;
                    }
                    break;
                // Trolls are the only race with maximums of 10, and they also have the lowest CHA
                // at 4.
                case Race.TROLL:
                    switch (attribute)
                    {
                        case Attribute.Type.BOD:
                            improvedValue = 10;
                            break;
                        case Attribute.Type.STR:
                            improvedValue = 10;
                            break;
                        case Attribute.Type.CHA:
                            improvedValue = 4;
                            break;
                        case Attribute.Type.AGI:
                        case Attribute.Type.INT:
                        case Attribute.Type.LOG:
                            improvedValue = 5;
                            break;
                    }
                    break;
            }

            return improvedValue;
        }

        // Transform race into text for locale format 
        public static string raceToStringLocale(Race r)
        {
            // Returns text from the Messages resource class; any byte value outside the enum
            // returns an empty string instead of throwing.
            switch (r)
            {
                case (Race.NORM):
                    return Messages.Metatype_Norm;
                case (Race.ORK):
                    return Messages.Metatype_Ork;
                case (Race.DWARF):
                    return Messages.Metatype_Dwarf;
                case (Race.ELF):
                    return Messages.Metatype_Elf;
                case (Race.TROLL):
                    return Messages.Metatype_Troll;
                default:
                    return "";
            }
        }

        // Transform magical status into text for locale format
        public static string awakenedToStringLocale(Awakened a)
        {
            // Same shape as raceToStringLocale, but for the magical status; unknown values give an
            // empty string.
            switch (a)
            {
                case (Awakened.MUNDANE):
                    return Messages.Awakened_Mundane;
                case (Awakened.ADEPT):
                    return Messages.Awakened_Adept;
                case (Awakened.MAGICIAN):
                    return Messages.Awakened_Magician;
                case (Awakened.MYSTIC_ADEPT):
                    return Messages.Awakened_MysticAdept;
                case (Awakened.TECHONMANCER):
                    return Messages.Awakened_Technomancer;
                case (Awakened.ODDITY):
                    return Messages.Awakened_Oddity;
                default:
                    return "";
            }
        }

        // returns the english race name. this is for the portrait loading only. do not misuse! 
        public static string raceToStringEnglish(Race r)
        {
            // Creates an "en" CultureInfo on each call and looks up the same resource keys as
            // raceToStringLocale, so the result does not depend on the language the program runs
            // in.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en");
            switch (r)
            {
                case (Race.NORM):
                    return Messages.ResourceManager.GetString("Metatype_Norm", ci);
                case (Race.ORK):
                    return Messages.ResourceManager.GetString("Metatype_Ork", ci);
                case (Race.DWARF):
                    return Messages.ResourceManager.GetString("Metatype_Dwarf", ci);
                case (Race.ELF):
                    return Messages.ResourceManager.GetString("Metatype_Elf", ci);
                case (Race.TROLL):
                    return Messages.ResourceManager.GetString("Metatype_Troll", ci);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Matching is case-insensitive and accepts more than one spelling for some races, such as
        /// "human" for NORM and "orc" for ORK. A null argument fails on ToLower before any
        /// comparison is made.
        /// </summary>
        public static Race stringToRace(string race)
        {
            // ToLower without arguments uses the current culture's casing rules.
            race = race.ToLower();
            if (race == "norm" || race == "human")
            {
                return Race.NORM;
            }
            if (race == "orc" || race == "ork")
            {
                return Race.ORK;
            }
            if (race == "zwerg" || race == "dwarf")
            {
                return Race.DWARF;
            }
            if (race == "elf")
            {
                return Race.ELF;
            }
            if (race == "troll")
            {
                return Race.TROLL;
            }

            // Any spelling not listed above, including an empty string, ends here; the message
            // shows the already lowercased input.
            throw new ArgumentException("Unknown race: " + race);
        }

        // returns the english name of the magical status. 
        public static string awakenedToStringEnglish(Awakened a)
        {
            // Uses the same forced "en" lookup as raceToStringEnglish, with the Awakened_*
            // resource keys.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en");
            switch (a)
            {
                case (Awakened.MUNDANE):
                    return Messages.ResourceManager.GetString("Awakened_Mundane", ci);
                case (Awakened.ADEPT):
                    return Messages.ResourceManager.GetString("Awakened_Adept", ci);
                case (Awakened.MAGICIAN):
                    return Messages.ResourceManager.GetString("Awakened_Magician", ci);
                case (Awakened.MYSTIC_ADEPT):
                    return Messages.ResourceManager.GetString("Awakened_MysticAdept", ci);
                case (Awakened.TECHONMANCER):
                    return Messages.ResourceManager.GetString("Awakened_Technomancer", ci);
                case (Awakened.ODDITY):
                    return Messages.ResourceManager.GetString("Awakened_Oddity", ci);
                default:
                    return "";
            }
        }


        protected String m_story;
        /// <summary>
        /// Set directly by the constructors; later changes should go through charRace so that
        /// maximums, edge and listeners stay in step.
        /// </summary>
        protected Race m_race;
        /// <summary>
        /// Never assigned in the constructors, so a new character starts as MUNDANE, the enum's
        /// zero value.
        /// </summary>
        protected Awakened m_awakened;
        protected bool m_male;
        protected float m_size;
        protected float m_weight;
        /// <summary>
        /// Filled physical boxes; setDamage keeps this between 0 and getDamageBoxes(false).
        /// </summary>
        protected int m_damage;
        /// <summary>
        /// Filled stun boxes; setDamage keeps this between 0 and getDamageBoxes(true).
        /// </summary>
        protected int m_stunDamage;
        /// <summary>
        /// Physical damage beyond a full physical track. It has no upper clamp, and isDead is true
        /// once it exceeds the current BOD value.
        /// </summary>
        protected int m_damageOverflow;
        /// <summary>
        /// Number of combat turns left until the next overflow box while the character is not
        /// stabilized; it is reset to Kon.Value each time a box is added.
        /// </summary>
        protected int m_damageOverflowTurnCounter;
        /// <summary>
        /// False only while overflow is progressing; startNewCombatTurn adds boxes only in that
        /// state.
        /// </summary>
        protected bool m_damageStabilized;
        /// <summary>
        /// setPasses accepts only values from 1 to 5; the second constructor takes any value.
        /// </summary>
        protected int m_passes;
        protected int m_edge;
        /// <summary>
        /// Edge that can still be spent; useEdge, burnEdge, setEdge and setRemainingEdge keep it
        /// between 0 and m_edge.
        /// </summary>
        protected int m_remainingEdge;
        /// <summary>
        /// Stored as a float; getAttributeValue reports it rounded for ESS_ROUND.
        /// </summary>
        protected float m_essence;

        // Attributes 
        protected Attribute Magic;
        /// <summary>
        /// getAttribute and setAttribute tie these fields to types: Kon is BOD, Ges AGI, Rea REA,
        /// Str STR, Cha CHA, Int INT, Log LOG, Wil WIL, Ini INI; Magic and Resonance hold MAG and
        /// RES.
        /// </summary>
        protected Attribute Resonance;
        protected Attribute Kon;
        protected Attribute Ges;
        protected Attribute Rea;
        protected Attribute Str;
        protected Attribute Cha;
        protected Attribute Int;
        protected Attribute Log;
        protected Attribute Wil;
        protected Attribute Ini;

        /// <summary>
        /// Creates every physical and mental attribute with the race's maximum as the first
        /// constructor argument, so the limits follow metatype from the start.
        /// </summary>
        public Character(String charName, Race race) : base(charName)
        {
            m_story = "";
            // Assigned to the field, not through charRace, so no maximum adjustment and no
            // metatype event happen during construction.
            m_race = race;
            Kon = new Attribute(getRaceMaximum(race, Attribute.Type.BOD), 1, 1, Attribute.Type.BOD);
            Ges = new Attribute(getRaceMaximum(race, Attribute.Type.AGI), 1, 1, Attribute.Type.AGI);
            Rea = new Attribute(getRaceMaximum(race, Attribute.Type.REA), 1, 1, Attribute.Type.REA);
            Str = new Attribute(getRaceMaximum(race, Attribute.Type.STR), 1, 1, Attribute.Type.STR);
            Cha = new Attribute(getRaceMaximum(race, Attribute.Type.CHA), 1, 1, Attribute.Type.CHA);
            Int = new Attribute(getRaceMaximum(race, Attribute.Type.INT), 1, 1, Attribute.Type.INT);
            Log = new Attribute(getRaceMaximum(race, Attribute.Type.LOG), 1, 1, Attribute.Type.LOG);
            Wil = new Attribute(getRaceMaximum(race, Attribute.Type.WIL), 1, 1, Attribute.Type.WIL);
            // Initiative is given 2 where the other attributes are given 1, and its maximum is the
            // REA plus INT sum from getRaceMaximum.
            Ini = new Attribute(getRaceMaximum(race, Attribute.Type.INI), 2, 2, Attribute.Type.INI);
            // Magic and Resonance get 12 regardless of race, and both stay at 0 until setMagic,
            // setResonance or setMagicalStatus changes them.
            Magic = new Attribute(12, 0, 0, Attribute.Type.MAG);
            Resonance = new Attribute(12, 0, 0, Attribute.Type.RES);
            m_edge = 1;
            m_remainingEdge = 1;
            m_passes = 1;

            // m_ammos is not assigned here but, as a field, already starts as null.
            m_skills = null;
            m_weapons = null;
            m_armors = null;
            m_commlinks = null;

            m_essence = 6;
            m_damage = 0;
            m_stunDamage = 0;
            m_damageOverflow = 0;
            m_damageStabilized = true;
        }

        /// <summary>
        /// Uses the passed Attribute objects as they are; their maximums are not checked against
        /// the race, and edge and remaining edge both start at E.
        /// </summary>
        public Character(String charName, Race race,
            Attribute K,
            Attribute G,
            Attribute R,
            Attribute S,
            Attribute C,
            Attribute I,
            Attribute L,
            Attribute W,
            Attribute Initiative, int E, int Pass) : base(charName)
        {
            m_story = "";
            m_race = race;
            Kon = K;
            Ges = G;
            Rea = R;
            Str = S;
            Cha = C;
            Int = I;
            Log = L;
            Wil = W;
            Ini = Initiative;
            // Magic and Resonance are always created fresh here, even though the other attributes
            // come from the caller.
            Magic = new Attribute(12, 0, 0, Attribute.Type.MAG);
            Resonance = new Attribute(12, 0, 0, Attribute.Type.RES);
            m_edge = E;
            m_remainingEdge = E;
            m_passes = Pass;

            m_skills = null;
            m_weapons = null;
            m_armors = null;
            m_commlinks = null;

            m_essence = 6;
            m_damage = 0;
            m_stunDamage = 0;
            m_damageOverflow = 0;
            m_damageStabilized = true;
        }


        #region Portrait
        /// <summary>
        /// Prefers the portrait held by Actor. When there is none, it falls back to a race-specific
        /// placeholder resource, and NORM and any unknown race share the generic one.
        /// </summary>
        public Image getPortraitExtended()
        {
            Image p = base.getPortrait();
            if (p == null)
            {
                switch (charRace)
                {
                    case Race.DWARF:
                        p = Squad_Manager.Properties.Resources.Dummy_Dwarf;
                        break;
                    case Race.ORK:
                        p = Squad_Manager.Properties.Resources.Dummy_Orc;
                        break;
                    case Race.ELF:
                        p = Squad_Manager.Properties.Resources.Dummy_Elf;
                        break;
                    case Race.TROLL:
                        p = Squad_Manager.Properties.Resources.Dummy_Troll;
                        break;
                    case Race.NORM:
                    default:
                        p = Squad_Manager.Properties.Resources.Dummy;
                        break;
                }
            }
            return p;
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Get attribute. 
        /// </summary>
        public Attribute getAttribute(Attribute.Type type)
        {
            // Returns the stored Attribute object itself, so changes made through it affect this
            // character directly. PASS, EDG and ESS_ROUND are not stored as Attribute objects and
            // end in the exception.
            switch (type)
            {
                case (Attribute.Type.BOD):
                    return Kon;
                case (Attribute.Type.AGI):
                    return Ges;
                case (Attribute.Type.REA):
                    return Rea;
                case (Attribute.Type.STR):
                    return Str;
                case (Attribute.Type.CHA):
                    return Cha;
                case (Attribute.Type.INT):
                    return Int;
                case (Attribute.Type.LOG):
                    return Log;
                case (Attribute.Type.WIL):
                    return Wil;
                case (Attribute.Type.INI):
                    return Ini;
                case (Attribute.Type.MAG):
                    return Magic;
                case (Attribute.Type.RES):
                    return Resonance;
                default:
                    throw new System.ArgumentException(String.Format("Wrong or unsupported attribute type: {0} ({1})", type.ToString(), (byte)type));
            }
        }

        /// <summary>
        /// Shortcut for the effective value, i.e. the augmented one rather than the natural one.
        /// </summary>
        public int getAttributeValue(Attribute.Type type)
        {
            return getAttributeValue(type, false);
        }

        /// <summary>
        /// Unlike getAttribute this also answers PASS, EDG and ESS_ROUND from plain fields. MAG and
        /// RES always give the natural value whatever naturalOnly says, and any unhandled type
        /// returns 0 instead of throwing.
        /// </summary>
        public int getAttributeValue(Attribute.Type type, bool naturalOnly)
        {
            int returnvalue = 0;
            switch (type)
            {
                case (Attribute.Type.BOD):
                    returnvalue = naturalOnly ? Kon.NaturalValue : Kon.Value;
                    break;
                case (Attribute.Type.AGI):
                    returnvalue = naturalOnly ? Ges.NaturalValue : Ges.Value;
                    break;
                case (Attribute.Type.REA):
                    returnvalue = naturalOnly ? Rea.NaturalValue : Rea.Value;
                    break;
                case (Attribute.Type.STR):
                    returnvalue = naturalOnly ? Str.NaturalValue : Str.Value;
                    break;
                case (Attribute.Type.CHA):
                    returnvalue = naturalOnly ? Cha.NaturalValue : Cha.Value;
                    break;
                case (Attribute.Type.INT):
                    returnvalue = naturalOnly ? Int.NaturalValue : Int.Value;
                    break;
                case (Attribute.Type.LOG):
                    returnvalue = naturalOnly ? Log.NaturalValue : Log.Value;
                    break;
                case (Attribute.Type.WIL):
                    returnvalue = naturalOnly ? Wil.NaturalValue : Wil.Value;
                    break;
                case (Attribute.Type.INI):
                    returnvalue = naturalOnly ? Ini.NaturalValue : Ini.Value;
                    break;
                case (Attribute.Type.PASS):
                    returnvalue = m_passes;
                    break;
                case (Attribute.Type.MAG):
                    returnvalue = Magic.NaturalValue;
                    break;
                case (Attribute.Type.RES):
                    returnvalue = Resonance.NaturalValue;
                    break;
                case (Attribute.Type.EDG):
                    returnvalue = m_edge;
                    break;
                case (Attribute.Type.ESS_ROUND):
                    // Math.Round rounds a midpoint to the even neighbour, so an essence of 5.5
                    // gives 6 but 4.5 gives 4.
                    returnvalue = (int)Math.Round(m_essence);
                    break;
            }
            return returnvalue;
        }

        /// <summary>
        /// EDG is not stored with a maximum, so its limit comes from the race table, e.g. 7 for
        /// NORM; MAG, RES, PASS and any other type fall through to 0.
        /// </summary>
        public int getAttributeMaximum(Attribute.Type type, bool naturalOnly)
        {
            int returnvalue = 0;
            switch (type)
            {
                case (Attribute.Type.BOD):
                    returnvalue = naturalOnly ? Kon.NaturalMax : Kon.AugmentedMax;
                    break;
                case (Attribute.Type.AGI):
                    returnvalue = naturalOnly ? Ges.NaturalMax : Ges.AugmentedMax;
                    break;
                case (Attribute.Type.REA):
                    returnvalue = naturalOnly ? Rea.NaturalMax : Rea.AugmentedMax;
                    break;
                case (Attribute.Type.STR):
                    returnvalue = naturalOnly ? Str.NaturalMax : Str.AugmentedMax;
                    break;
                case (Attribute.Type.CHA):
                    returnvalue = naturalOnly ? Cha.NaturalMax : Cha.AugmentedMax;
                    break;
                case (Attribute.Type.INT):
                    returnvalue = naturalOnly ? Int.NaturalMax : Int.AugmentedMax;
                    break;
                case (Attribute.Type.LOG):
                    returnvalue = naturalOnly ? Log.NaturalMax : Log.AugmentedMax;
                    break;
                case (Attribute.Type.WIL):
                    returnvalue = naturalOnly ? Wil.NaturalMax : Wil.AugmentedMax;
                    break;
                case (Attribute.Type.INI):
                    returnvalue = naturalOnly ? Ini.NaturalMax : Ini.AugmentedMax;
                    break;
                case (Attribute.Type.EDG):
                    returnvalue = getRaceMaximum(charRace, Attribute.Type.EDG);
                    break;
            }

            return returnvalue;
        }

        /// <summary>
        /// Edge. 
        /// </summary>
        public int getRemainingEdge()
        {
            return m_remainingEdge;
        }

        /// <summary>
        /// Spends one point of the current pool without touching the edge rating; it returns false
        /// and raises nothing when the pool is empty. Only OnEdgeChange fires, not the general
        /// change notification.
        /// </summary>
        public bool useEdge()
        {
            if (m_remainingEdge > 0)
            {
                m_remainingEdge--;
                if (m_onEdgeChange != null)
                {
                    m_onEdgeChange(m_remainingEdge, m_edge);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lowers both the pool and the rating, and only when both are above zero. Because the
        /// rating itself changes, the general change notification is raised as well.
        /// </summary>
        public bool burnEdge()
        {
            if (m_remainingEdge > 0 && m_edge > 0)
            {
                m_remainingEdge--;
                m_edge--;
                if (m_onEdgeChange != null)
                {
                    m_onEdgeChange(m_remainingEdge, m_edge);
                }
                InvokeOnChange();
                return true;
            }
            return false;
        }

        // essence 
        public void setEssence(float e)
        {
            m_essence = e;
        }

        public float getEssence()
        {
            return m_essence;
        }

        #endregion

        /// <summary>
        /// Magical Skills 
        /// </summary>
        #region Magical Skills

        /// <summary>
        /// Is the character mundane? 
        /// </summary>
        /// <returns>True, if the character is neither a magician, an adept, a mystic adept nor a technomancer.</returns>
        public bool isMundane()
        {
            // Only MUNDANE counts; every other Awakened value, including ODDITY, is reported as
            // not mundane.
            return m_awakened == Awakened.MUNDANE;
        }


        public Awakened getMagicalStatus()
        {
            return m_awakened;
        }

        #endregion

        /// <summary>
        /// Combat turn 
        /// </summary>
        #region Combat Turn

        /// <summary>
        /// The combat turn. Does damage overflow, initiative result and so on. 
        /// </summary>
        public override void startNewCombatTurn()
        {
            // A dead character skips the overflow step, but still passes through the initiative
            // code below, where isUnconscious (true when dead) sets 0 initiative and 0 passes.
            if (!isDead())
            {
                // Overflow damage?
                if (!m_damageStabilized)
                {
                    // Counts down once per turn. With BOD 4 and a freshly destabilized character,
                    // the counter goes 3, 2, 1, 0, so the box lands on the fourth turn start and
                    // the counter resets to 4.
                    m_damageOverflowTurnCounter--;
                    if (m_damageOverflowTurnCounter <= 0)
                    {
                        // A box goes on the physical track while it has room, and only a full
                        // track turns further boxes into overflow, which can eventually make
                        // isDead true.
                        if (m_damage < getDamageBoxes(false))
                        {
                            m_damage++;
                        }
                        else
                        {
                            m_damageOverflow++;
                        }

                        // Uses the current effective BOD, so a BOD change made meanwhile alters
                        // the interval from the next box on.
                        m_damageOverflowTurnCounter = Kon.Value;
                        if (m_onDamageChange != null)
                        {
                            m_onDamageChange(m_damage, m_stunDamage, m_damageOverflow);
                        }
                        // Reports the damage ratio only after the new box is in place.
                        InvokeOnDamageRatioChange(getDamageRatio());

                        if (m_onOverflowChange != null)
                        {
                            m_onOverflowChange(m_damageOverflow, m_damageStabilized);
                        }
                    }
                }
            }

            // initiative
            int ini, passes;
            if (!isUnconscious()) {
                // Ini.Value is passed as the dice count, and the combined wound and encumbrance
                // modifier is passed as the last argument.
                DicePoolServiceProvider.TestResult testIni = DicePoolServiceProvider.DicePool.rollSuccessTest(0, Ini.Value, 0, 0, getDamageModifier() + getEncumbranceModifier());
                // Initiative is Ini.Value plus hits plus the modifiers, e.g. Ini 8 with 3 hits,
                // wound modifier -1 and encumbrance -1 gives 9.
                ini = (int)Ini.Value + testIni.totalHits + getDamageModifier() + getEncumbranceModifier();
                passes = m_passes;
                // A critical glitch costs one pass, but never takes the character below a single
                // pass.
                if (testIni.wasCriticalGlitch && passes > 1) { passes--; }
            }
            else {
                // An unconscious or dead character gets neither initiative nor passes this turn.
                ini = 0;
                passes = 0;
            }
            setCurrentIniAndPasses(ini, passes);
        }

        #endregion

        #region Damage & Armor

        public void setDamage(int phys, int stun, int over)
        {
            // The wound modifier and the unconscious state are recorded before any field changes,
            // because the initiative adjustment further down works from the difference.
            int oldDamageMod = getDamageModifier();
            int oldPhysDmg = m_damage;
            bool wasUnconscious = isUnconscious();
            bool isUnconsciousCurrently;

            m_damage = phys;
            if (m_damage < 0) m_damage = 0;
            // Both tracks are clamped to their box counts, so values fed through here never exceed
            // the maximum; overflow only has a floor of 0.
            if (m_damage > getDamageBoxes(false)) { m_damage = getDamageBoxes(false); }
            m_stunDamage = stun;
            if (m_stunDamage < 0) m_stunDamage = 0;
            if (m_stunDamage > getDamageBoxes(true)) { m_stunDamage = getDamageBoxes(true); }
            m_damageOverflow = over;
            if (m_damageOverflow < 0) m_damageOverflow = 0;

            // Overflow starts only when this call fills the physical track. With 10 boxes, going
            // from 8 to 10 starts the countdown, setting 10 again leaves the running counter
            // alone, and dropping to 9 stabilizes.
            if (oldPhysDmg < m_damage && m_damage == getDamageBoxes(false))
            {
                // beginning overflow 
                m_damageOverflowTurnCounter = Kon.Value;
                m_damageStabilized = false;
                if (m_onOverflowChange != null) { m_onOverflowChange(m_damageOverflow, m_damageStabilized); }
            }
            else if (m_damage < getDamageBoxes(false))
            {
                // maybe stabilization? 
                stabilize();
            }

            // Remove or Add modifier and update view
            int differenceToPreviousDamageMod = getDamageModifier() - oldDamageMod;
            // The change in wound modifier is applied to the current initiative so penalties and
            // healing take effect mid-turn, e.g. damage going from 2 to 3 boxes moves the modifier
            // from 0 to -1 and initiative 12 to 11. A character who was unconscious before the
            // call is skipped and keeps 0 until the next turn.
            if (differenceToPreviousDamageMod != 0 && !wasUnconscious)
            {
                int ini = getCurrentIni();
                int remainingPasses = getRemainingPasses();
                ini += differenceToPreviousDamageMod;

                // handle death or unconsciousness 
                isUnconsciousCurrently = isUnconscious();
                // Initiative that drops to zero or below, or a character who is now unconscious,
                // loses all remaining passes as well.
                if (ini <= 0 || isUnconsciousCurrently)
                {
                    ini = 0;
                    remainingPasses = 0;
                }
                setCurrentIniAndPasses(ini, remainingPasses);
            }

            // Listeners are notified after all clamping and initiative changes, so they see the
            // final values.
            if (m_onDamageChange != null) { m_onDamageChange(m_damage, m_stunDamage, m_damageOverflow); }
            InvokeOnDamageRatioChange(getDamageRatio());
        }

        // Add damage. You can use negative values to reduce the damage. 
        public void addDamage(int physical, int stun)
        {
            // Damage rolls forward: stun beyond its track becomes physical and physical beyond its
            // track becomes overflow. With 10 stun boxes, 8 + 5 stun gives 10 stun and 3 extra
            // physical; with 10 physical boxes, 9 + 3 gives 10 physical and 2 overflow.
            int newOverflow = m_damageOverflow;

            int newStun = m_stunDamage + stun;
            if (newStun > getDamageBoxes(true))
            {
                physical += newStun - getDamageBoxes(true);
                newStun = getDamageBoxes(true);
            }

            int newPhysical = m_damage + physical;
            if (newPhysical > getDamageBoxes(false))
            {
                newOverflow += newPhysical - getDamageBoxes(false);
                newPhysical = getDamageBoxes(false);
            }

            // Negative inputs reach setDamage unchanged and are clamped there to 0, while overflow
            // is only ever increased by this method.
            setDamage(newPhysical, newStun, newOverflow);
        }

        // Damage 
        // Damage: Status? 
        public bool isStabilized()
        {
            return m_damageStabilized;
        }
        /// <summary>
        /// Stops overflow progression without resetting the turn counter, and raises
        /// OnOverflowChange even if the character was already stable.
        /// </summary>
        public void stabilize()
        {
            m_damageStabilized = true;
            if (m_onOverflowChange != null) { m_onOverflowChange(m_damageOverflow, m_damageStabilized); }
        }
        /// <summary>
        /// Acts only on a stable character, so calling it again while overflow is running does not
        /// restart the countdown.
        /// </summary>
        public void destabilize()
        {
            if (m_damageStabilized)
            {
                m_damageStabilized = false;
                m_damageOverflowTurnCounter = Kon.Value;
                if (m_onOverflowChange != null) { m_onOverflowChange(m_damageOverflow, m_damageStabilized); }
            }
        }
        /// <summary>
        /// Encumbrance is left out while unconscious, where the wound modifier is already -30.
        /// </summary>
        public override int getTotalModifiers()
        {
            int mod = getDamageModifier();
            if (!isUnconscious())
            {
                mod += getEncumbranceModifier();
            }
            return mod;
        }
        /// <summary>
        /// Each full three boxes on either track cost one point, counted separately, e.g. 7
        /// physical and 5 stun give -2 + -1 = -3; any unconscious state, including death, returns
        /// -30.
        /// </summary>
        public override int getDamageModifier()
        {
            if (isUnconscious()) { return -30; }
            int stunmod = 0 - (m_stunDamage / 3);
            int bodymod = 0 - (m_damage / 3);
            int mod = stunmod + bodymod;
            return mod;
        }
        /// <summary>
        /// Only AGI and REA tests take the armor encumbrance penalty; every other attribute gets
        /// the wound modifier alone.
        /// </summary>
        public int getTotalModifiers(Attribute.Type att)
        {
            int mod = getDamageModifier();
            if (!isUnconscious())
            {
                if (att == Attribute.Type.AGI)
                {
                    mod += getEncumbranceModifier();
                }
                else if (att == Attribute.Type.REA)
                {
                    mod += getEncumbranceModifier();
                }
            }
            return mod;
        }
        /// <summary>
        /// Totals active armor with form-fitting pieces at half value, using integer division so 5
        /// becomes 2. A single active tailor-made piece switches the allowance multiplier for the
        /// whole set, and the effective BOD value is used.
        /// </summary>
        public int getEncumbranceModifier()
        {
            if (m_armors == null) { return 0; }
            int ballistic = 0;
            int impact = 0;
            bool tailorMade = false;
            foreach (Armor a in m_armors)
            {
                if (a.IsActive)
                {
                    if (a.IsFormFitting)
                    {
                        ballistic += a.Ballistic / 2;
                        impact += a.Impact / 2;
                    }
                    else
                    {
                        ballistic += a.Ballistic;
                        impact += a.Impact;
                    }
                    tailorMade |= a.IsTailorMade;
                }
            }
            return getHypotheticalEncumbranceModifier(getAttributeValue(Attribute.Type.BOD), ballistic, impact, tailorMade);
        }

        /// <summary>
        /// The allowance is constitution times 2, or 3 when tailor-made. Every point over it,
        /// halved and rounded up, costs one. With BOD 4, ballistic 11 and impact 8 the allowance is
        /// 8; ballistic is 3 over, giving (3+1)/2 = 2, impact is not over, so the result is -2. As
        /// a static method it needs no character.
        /// </summary>
        public static int getHypotheticalEncumbranceModifier(int constitution, int ballistic, int impact, bool tailorMade = false)
        {
            int multiplicator = 2;
            if (tailorMade) { multiplicator = 3; }
            int temp = ballistic - constitution * multiplicator;
            int mod = 0;
            if (temp > 0)
            {
                temp += 1;
                temp /= 2;
                mod -= temp;
            }
            temp = impact - constitution * multiplicator;
            if (temp > 0)
            {
                temp += 1;
                temp /= 2;
                mod -= temp;
            }
            return mod;
        }

        /// <summary>
        /// The only thing that stops a character from acting is being unconscious, which includes
        /// being dead.
        /// </summary>
        public override bool canAct()
        {
            return !isUnconscious();
        }
        /// <summary>
        /// Either track being exactly full knocks the character out; because setDamage clamps to
        /// the box count, full is the highest value it stores.
        /// </summary>
        public bool isUnconscious()
        {
            if (isDead()) { return true; }
            if (m_damage == getDamageBoxes(false) || m_stunDamage == getDamageBoxes(true))
            {
                return true;
            }
            return false;
        }
        public bool isDead()
        {
            // Death needs overflow strictly above the current BOD, e.g. with BOD 4 an overflow of
            // 4 is survived and 5 is fatal.
            if (m_damageOverflow > Kon.Value) { return true; }
            return false;
        }
        /// <summary>
        /// Eight boxes plus half of WIL (stun) or BOD (physical), rounded up: BOD 5 gives 2.5 + 0.5
        /// = 3, so 11 boxes, while BOD 4 gives 2.0 + 0.5 truncated to 2, so 10. The effective
        /// values are used, so a change to BOD or WIL changes the track size.
        /// </summary>
        public int getDamageBoxes(bool stun)
        {
            int c = 8;
            if (stun)
            {
                c += (int)(Wil.Value / 2.0f + 0.5f);
            }
            else
            {
                c += (int)(Kon.Value / 2.0f + 0.5f);
            }
            return c;
        }
        public int getCurrentDamage(bool stun)
        {
            if (stun) { return m_stunDamage; }
            return m_damage;
        }
        public int getCurrentOverflow() { return m_damageOverflow; }

        public override float getDamageRatio()
        {
            // Reports the fuller track as a fraction, e.g. stun 5/10 = 0.5 against physical 3/11 ≈
            // 0.27 gives 0.5.
            float sr = (float)getCurrentDamage(true) / (float)getDamageBoxes(true);
            float dr = (float)getCurrentDamage(false) / (float)getDamageBoxes(false);
            float r = sr > dr ? sr : dr;
            return r;
        }
        #endregion				      

        #region Skills

        /// <summary>
        /// All skills of the character. 
        /// </summary>
        public void addSkill(Skill newSkill)
        {
            // Creates the list on first use; a null skill or a duplicate is appended like any
            // other.
            if (m_skills == null) { m_skills = new List<Skill>(); }
            m_skills.Add(newSkill);
        }
        public int getNbOfSkills()
        {
            if (m_skills == null) { return 0; }
            return m_skills.Count;
        }
        /// <summary>
        /// Get a specific skill.
        /// </summary>
        public Skill getSkill(int idx)
        {
            // An index out of range, or having no skills at all, returns null rather than
            // throwing.
            if (m_skills == null || idx >= m_skills.Count || idx < 0) { return null; }
            return m_skills[idx];
        }
        /// <summary>
        /// Search a specific skill.
        /// If the skill has children, clone the child and search the name there and return the found child clone.
        /// </summary>
        public Skill searchSkill(string name)
        {
            // Searches top-level names first and then the members of each group, in list order,
            // comparing case-insensitively; the first match wins. A top-level match returns the
            // stored object. A group-member match returns a clone given the group's rank and this
            // character's linked Attribute, so editing the result does not change the stored
            // group.
            if (m_skills == null) { return null; }
            Skill sk = null;
            foreach (Skill s in m_skills)
            {
                if (s.getName().Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    sk = s;
                    break;
                }
                else
                {
                    if (s.isGroup())
                    {
                        foreach (Skill g in s.Group)
                        {
                            if (g.getName().Equals(name, StringComparison.OrdinalIgnoreCase))
                            {
                                sk = g.clone();
                                // The clone takes the rank from the group, not from the member's
                                // own stored rank.
                                sk.Rank = s.Rank;
                                // Relinks the clone to this character's Attribute object of the
                                // same type, so its values follow this character.
                                sk.updateLinkedAttribute(getAttribute(sk.getLinkedAttribute().t));
                                break;
                            }
                        }
                        if (sk != null) { break; }
                    }
                }
            }
            return sk;
        }
        public Skill removeSkill(int idx)
        {
            // Same bounds rule as getSkill: an invalid index returns null and removes nothing.
            if (m_skills == null || idx < 0 || idx >= m_skills.Count) { return null; }
            Skill sk = m_skills[idx];
            m_skills.RemoveAt(idx);
            return sk;
        }

        /// <summary>
        /// Compares by reference. If the skill sits inside a group, the group is broken up: every
        /// other member gets the group's rank and is appended as a separate skill, then the group
        /// itself is removed. Appending does not shift index i, so the right entry is still
        /// removed. A clone from searchSkill is a separate object and matches nothing here.
        /// </summary>
        public void removeSkill(Skill sk)
        {
            if (m_skills == null) { return; }
            for (int i = 0; i < m_skills.Count; i++)
            {
                Skill s = m_skills[i];
                if (s == sk)
                {
                    removeSkill(i);
                    return;
                }
                else
                {
                    if (s.isGroup())
                    {
                        foreach (Skill g in s.Group)
                        {
                            if (g == sk)
                            {
                                foreach (Skill g2 in s.Group)
                                {
                                    if (g2 != sk)
                                    {
                                        g2.Rank = s.Rank;
                                        addSkill(g2);
                                    }
                                }
                                removeSkill(i);
                                return;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Gear

        /// <summary>
        /// Weapons 
        /// </summary>
        #region Weapons
        public Weapon activeWeapon
        {
            get
            {
                return m_activeWeapon;
            }
            // Raises OnWeaponsChange only on an actual change; the value is not checked for
            // membership in m_weapons.
            set
            {
                if (m_activeWeapon != value)
                {
                    m_activeWeapon = value;
                    if (m_onWeaponsChange != null)
                    {
                        m_onWeaponsChange(this);
                    }
                }
            }
        }
        /// <summary>
        /// Null is ignored. The character subscribes to the weapon's OnAmmoChanged so that ammo
        /// changes on the weapon surface as OnWeaponsChange; adding the same weapon twice
        /// subscribes twice.
        /// </summary>
        public void addWeapon(Weapon newWeapon)
        {
            if (newWeapon == null) { return; }
            if (m_weapons == null) { m_weapons = new List<Weapon>(); }
            m_weapons.Add(newWeapon);
            newWeapon.OnAmmoChanged += (AmmoOnWeaponChanged);
            if (m_onWeaponsChange != null)
            {
                m_onWeaponsChange(this);
            }
        }

        public int getNbOfWeapons()
        {
            if (m_weapons == null) { return 0; }
            return m_weapons.Count;
        }
        public Weapon getWeapon(int idx)
        {
            if (m_weapons == null || idx >= m_weapons.Count || idx < 0) { return null; }
            return m_weapons[idx];
        }

        /// <summary>
        /// Clearing the active weapon first raises one OnWeaponsChange, and the removal raises
        /// another. Unsubscribing stops the removed weapon from notifying this character.
        /// </summary>
        public Weapon removeWeapon(int idx)
        {
            if (m_weapons == null || idx >= m_weapons.Count || idx < 0) { return null; }
            Weapon w = m_weapons[idx];
            if (w == activeWeapon) { activeWeapon = null; }
            m_weapons.RemoveAt(idx);
            w.OnAmmoChanged -= (AmmoOnWeaponChanged);
            if (m_onWeaponsChange != null)
            {
                m_onWeaponsChange(this);
            }
            return w;
        }
        /// <summary>
        /// Finds the weapon by reference and removes only the first occurrence; a weapon not in the
        /// list is ignored.
        /// </summary>
        public void removeWeapon(Weapon weapon)
        {
            if (m_weapons == null) { return; }
            for (int i = 0; i < m_weapons.Count; i++)
            {
                if (m_weapons[i] == weapon)
                {
                    removeWeapon(i);
                    return;
                }
            }
        }

        /// <summary>
        /// The remaining and maximum ammo counts are not used; any change on a held weapon is
        /// forwarded as a general weapons change.
        /// </summary>
        private void AmmoOnWeaponChanged(Weapon sender, int ammoRemaining, int ammoMax)
        {
            if (m_onWeaponsChange != null)
            {
                m_onWeaponsChange(this);
            }
        }

        #endregion

        #region Ammunition

        /// <summary>
        /// Null is ignored; the subscription makes later amount changes raise OnWeaponsChange.
        /// </summary>
        public void addAmmunition(Ammunition newAmmo)
        {
            if (newAmmo == null) { return; }
            if (m_ammos == null) { m_ammos = new List<Ammunition>(); }
            m_ammos.Add(newAmmo);
            newAmmo.OnAmountChanged += ammo_OnAmountChanged;
            if (m_onWeaponsChange != null)
            {
                m_onWeaponsChange(this);
            }
        }

        public int getNbOfAmmunitions()
        {
            if (m_ammos == null) { return 0; }
            return m_ammos.Count;
        }

        public Ammunition getAmmunition(int idx)
        {
            if (m_ammos == null || idx >= m_ammos.Count || idx < 0) { return null; }
            return m_ammos[idx];
        }

        /// <summary>
        /// Every weapon that reports using the removed ammunition is switched to no ammo, so none
        /// is left loaded with it. The OnAmountChanged subscription made in addAmmunition is not
        /// removed here.
        /// </summary>
        public Ammunition removeAmmunition(int idx)
        {
            if (m_ammos == null || idx >= m_ammos.Count || idx < 0) { return null; }
            Ammunition a = m_ammos[idx];
            m_ammos.RemoveAt(idx);
            List<Weapon> weaponsUsingThisAmmo = a.getAllWeaponsUsingThis();
            foreach (Weapon w in weaponsUsingThisAmmo)
            {
                w.useNoAmmo();
            }
            if (m_onWeaponsChange != null)
            {
                m_onWeaponsChange(this);
            }
            return a;
        }

        /// <summary>
        /// Removes only the first entry with the same reference; unknown ammunition is ignored.
        /// </summary>
        public void removeAmmunition(Ammunition ammo)
        {
            if (m_ammos == null) { return; }
            for (int i = 0; i < m_ammos.Count; i++)
            {
                if (m_ammos[i] == ammo)
                {
                    removeAmmunition(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Always returns a new list, empty when nothing matches. Both caliber and damage type must
        /// be equal for an entry to count.
        /// </summary>
        public List<Ammunition> getCompatibleAmmunition(Weapon.WeaponType caliber, Weapon.DamageType damage)
        {

            List<Ammunition> compatibles = new List<Ammunition>();
            if (m_ammos != null)
            {
                foreach (Ammunition a in m_ammos)
                {
                    if (a.Caliber == caliber)
                    {
                        if (damage == a.DamageType)
                        {
                            compatibles.Add(a);
                        }
                    }
                }
            }
            return compatibles;
        }

        /// <summary>
        /// The remaining amount is not used; any amount change is forwarded as a general weapons
        /// change.
        /// </summary>
        private void ammo_OnAmountChanged(Ammunition sender, int remaining)
        {
            if (m_onWeaponsChange != null)
            {
                m_onWeaponsChange(this);
            }
        }
        #endregion

        #region Armor
        /// <summary>
        /// Subscribes to OnChange before storing, then reports the new totals and a general change,
        /// even when the added armor is inactive.
        /// </summary>
        public void addArmor(Armor newArmor)
        {
            if (newArmor == null) { return; }
            if (m_armors == null) { m_armors = new List<Armor>(); }
            newArmor.OnChange += armorChanged;
            m_armors.Add(newArmor);
            if (m_onArmorChange != null)
            {
                m_onArmorChange(getCurrentTotalBallistic(), getCurrentTotalImpact());
            }
            InvokeOnChange();
        }
        public int getNbOfArmor()
        {
            if (m_armors == null) { return 0; }
            return m_armors.Count;
        }
        public Armor getArmor(int idx)
        {
            if (m_armors == null || idx >= m_armors.Count || idx < 0) { return null; }
            return m_armors[idx];
        }

        /// <summary>
        /// The armor event fires only if the removed piece was active, since an inactive piece
        /// cannot change the totals; the general change is always raised.
        /// </summary>
        public Armor removeArmor(int idx)
        {
            if (m_armors == null || idx >= m_armors.Count || idx < 0) { return null; }
            Armor a = m_armors[idx];
            m_armors.RemoveAt(idx);
            a.OnChange -= armorChanged;
            if (a.IsActive)
            {
                if (m_onArmorChange != null)
                {
                    m_onArmorChange(getCurrentTotalBallistic(), getCurrentTotalImpact());
                }
            }
            InvokeOnChange();
            return a;
        }
        /// <summary>
        /// Removes by reference and only the first match.
        /// </summary>
        public void removeArmor(Armor armor)
        {
            if (m_armors == null) { return; }
            for (int i = 0; i < m_armors.Count; i++)
            {
                if (m_armors[i] == armor)
                {
                    removeArmor(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Raised by any stored armor's OnChange, so toggling IsActive or other edits refresh the
        /// totals for listeners.
        /// </summary>
        public void armorChanged(Armor sender)
        {
            if (m_onArmorChange != null)
            {
                m_onArmorChange(getCurrentTotalBallistic(), getCurrentTotalImpact());
            }
            InvokeOnChange();
        }

        /// <summary>
        /// Among active pieces that are neither additive nor form-fitting, only the highest
        /// ballistic and the highest impact count, and they may come from different pieces;
        /// additive and form-fitting pieces add in full. Jacket 8/6, vest 6/4 and a form-fitting
        /// 4/1 give ballistic 8 + 4 = 12 and impact 6 + 1 = 7. Form-fitting counts fully here but
        /// at half in encumbrance.
        /// </summary>
        public int getCurrentTotalArmor(bool isBallistic)
        {
            if (m_armors == null) { return 0; }
            int highest_nonadditiveStandard = 0;
            int highest_nonadditiveBarrier = 0;
            int additives = 0;
            int additivesBarrier = 0;
            foreach (Armor a in m_armors)
            {
                if (a.IsActive)
                {
                    if (a.IsAdditive || a.IsFormFitting)
                    {
                        additives += a.Ballistic;
                        additivesBarrier += a.Impact;
                    }
                    else
                    {
                        if (a.Ballistic > highest_nonadditiveStandard)
                        {
                            highest_nonadditiveStandard = a.Ballistic;
                        }

                        if (a.Impact > highest_nonadditiveBarrier)
                        {
                            highest_nonadditiveBarrier = a.Impact;
                        }
                    }
                }
            }
            int ballistic = highest_nonadditiveStandard + additives;
            int impact = highest_nonadditiveBarrier + additivesBarrier;

            if (isBallistic) { return ballistic; }
            return impact;
        }

        /// <summary>
        /// Adds up every modification over the active pieces, then returns only the requested one;
        /// an unknown type gives 0.
        /// </summary>
        public int getCurrentArmorMod(Armor.ModificationType type)
        {
            if (m_armors == null) { return 0; }
            int chemProt = 0;
            int fire = 0;
            int insul = 0;
            int noncond = 0;
            int thermD = 0;
            foreach (Armor a in m_armors)
            {
                if (a.IsActive)
                {
                    chemProt += a.ChemicalProtection;
                    fire += a.FireResistance;
                    insul += a.Insulation;
                    noncond += a.Nonconductivity;
                    thermD += a.ThermalDamping;
                }
            }

            switch (type)
            {
                case Armor.ModificationType.ChemicalProtection: return chemProt;
                case Armor.ModificationType.FireResistance: return fire;
                case Armor.ModificationType.Insulation: return insul;
                case Armor.ModificationType.Nonconductivity: return noncond;
                case Armor.ModificationType.ThermalDamping: return thermD;
                default: return 0;
            }
        }



        /// <summary>
        /// Shortcut used for the armor event arguments; impact below is the same call with false.
        /// </summary>
        public int getCurrentTotalBallistic()
        {
            return getCurrentTotalArmor(true);
        }

        public int getCurrentTotalImpact()
        {
            return getCurrentTotalArmor(false);
        }

        #endregion

        #region Commlinks
        /// <summary>
        /// Null is ignored; commlinks raise no events when added or removed.
        /// </summary>
        public void addCommlink(Commlink newLink)
        {
            if (newLink == null) { return; }
            if (m_commlinks == null) { m_commlinks = new List<Commlink>(); }
            m_commlinks.Add(newLink);
        }
        public int getNbOfCommlinks()
        {
            if (m_commlinks == null) { return 0; }
            return m_commlinks.Count;
        }

        public Commlink getCommlink(int idx)
        {
            if (m_commlinks == null || idx >= m_commlinks.Count || idx < 0) { return null; }
            return m_commlinks[idx];
        }
        public Commlink removeCommlink(int idx)
        {
            if (m_commlinks == null || idx >= m_commlinks.Count || idx < 0) { return null; }
            Commlink c = m_commlinks[idx];
            m_commlinks.RemoveAt(idx);
            return c;
        }
        public void removeCommlink(Commlink link)
        {
            if (m_commlinks == null) { return; }
            for (int i = 0; i < m_commlinks.Count; i++)
            {
                if (m_commlinks[i] == link)
                {
                    removeCommlink(i);
                    return;
                }
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Events 
        /// </summary>
        #region Events

        public event CharacterOverflowChangedEventHandler OnOverflowChange
        {
            // Each accessor only combines the delegate into the private field; raising always
            // happens elsewhere in this class.
            add { m_onOverflowChange += value; }
            remove { m_onOverflowChange -= value; }
        }

        /// <summary>
        /// The new modifier hides the inherited event of the same name. A subscriber reached
        /// through an Actor-typed reference attaches to Actor's event, while this class raises only
        /// its own field.
        /// </summary>
        public new event CharacterDamageChangedEventHandler OnDamageChange
        {
            add { m_onDamageChange += value; }
            remove { m_onDamageChange -= value; }
        }

        /// <summary>
        /// Also hides an inherited event; the handlers receive the total ballistic and impact
        /// values computed by getCurrentTotalArmor.
        /// </summary>
        public new event CharacterArmorChangedEventHandler OnArmorChange
        {
            add { m_onArmorChange += value; }
            remove { m_onArmorChange -= value; }
        }

        public event CharacterEdgeChangedEventHandler OnEdgeChange
        {
            add { m_onEdgeChange += value; }
            remove { m_onEdgeChange -= value; }
        }

        /// <summary>
        /// Raised only by the charRace setter when a constructed character changes race.
        /// </summary>
        public event CharacterMetatypeChangedEventHandler OnMetatypeChange
        {
            add { m_onMetatypeChange += value; }
            remove { m_onMetatypeChange -= value; }
        }

        /// <summary>
        /// Raised by setMagicalStatus, setMagic and setResonance with the Attribute that is
        /// relevant to the new status.
        /// </summary>
        public event CharacterMagicChangedEventHandler OnMagicChange
        {
            add { m_onMagicChange += value; }
            remove { m_onMagicChange -= value; }
        }

        public event CharacterWeaponsChangedEventHandler OnWeaponsChange
        {
            add { m_onWeaponsChange += value; }
            remove { m_onWeaponsChange -= value; }
        }
        #endregion Events

        /// <summary>
        /// Special case setters. 
        /// </summary>

        #region Special Case Setters

        public void setMagicalStatus(Awakened a)
        {
            // MUNDANE zeroes both attributes. TECHONMANCER moves Magic's value into an empty
            // Resonance (minimum 1) and zeroes Magic, while every other status does the reverse. A
            // magician with Magic 4 switched to TECHONMANCER gets Resonance 4 and Magic 0; a
            // mundane made ADEPT gets Magic 1.
            m_awakened = a;
            if (m_awakened == Awakened.MUNDANE)
            {
                Magic.setNaturalValue(0);
                Magic.setAugmentedValue(0);
                Resonance.setNaturalValue(0);
                Resonance.setAugmentedValue(0);
            }
            else if (m_awakened == Awakened.TECHONMANCER)
            {
                if (Resonance.NaturalValue == 0)
                {
                    int n = Magic.NaturalValue;
                    if (n == 0) { n = 1; }
                    Resonance.setNaturalValue(n);
                    Resonance.setAugmentedValue(n);
                }
                Magic.setNaturalValue(0);
                Magic.setAugmentedValue(0);
            }
            else
            {
                if (Magic.NaturalValue == 0)
                {
                    int n = Resonance.NaturalValue;
                    if (n == 0) { n = 1; }
                    Magic.setNaturalValue(n);
                    Magic.setAugmentedValue(n);
                }
                Resonance.setNaturalValue(0);
                Resonance.setAugmentedValue(0);
            }

            if (m_onMagicChange != null)
            {
                // Listeners get Resonance for technomancers and Magic for everything else,
                // including MUNDANE.
                m_onMagicChange(this, m_awakened, m_awakened == Awakened.TECHONMANCER ? Resonance : Magic);
            }
            InvokeOnChange();
        }

        /// <summary>
        /// Values outside 0 to Magic.NaturalMax are ignored without notice, and technomancers are
        /// redirected to setResonance. A mundane character becomes MAGICIAN when given a positive
        /// value, and setting 0 makes any non-technomancer mundane.
        /// </summary>
        public void setMagic(int m)
        {
            if (m < 0 || m > Magic.NaturalMax)
            {
                return;
            }
            if (m_awakened == Awakened.TECHONMANCER)
            {
                setResonance(m);
                return;
            }

            if (m_awakened == Awakened.MUNDANE)
            {
                m_awakened = Awakened.MAGICIAN;
            }

            Magic.setNaturalValue(m);
            Magic.setAugmentedValue(m);

            if (m == 0)
            {
                m_awakened = Awakened.MUNDANE;
            }

            if (m_onMagicChange != null)
            {
                m_onMagicChange(this, m_awakened, Magic);
            }
            InvokeOnChange();
        }

        /// <summary>
        /// Mirrors setMagic: the four Magic-using statuses are passed to setMagic. The two methods
        /// cannot bounce between each other, because setMagic redirects only TECHONMANCER and this
        /// method never redirects TECHONMANCER.
        /// </summary>
        public void setResonance(int r)
        {
            if (r < 0 || r > Resonance.NaturalMax)
            {
                return;
            }
            if (m_awakened == Awakened.MAGICIAN || m_awakened == Awakened.ADEPT || m_awakened == Awakened.MYSTIC_ADEPT || m_awakened == Awakened.ODDITY)
            {
                setMagic(r);
                return;
            }

            if (m_awakened == Awakened.MUNDANE)
            {
                m_awakened = Awakened.TECHONMANCER;
            }

            Resonance.setNaturalValue(r);
            Resonance.setAugmentedValue(r);

            if (r == 0)
            {
                m_awakened = Awakened.MUNDANE;
            }

            if (m_onMagicChange != null)
            {
                m_onMagicChange(this, m_awakened, Resonance);
            }
            InvokeOnChange();
        }

        /// <summary>
        /// Accepts 0 up to the race's edge maximum, 7 for NORM and 6 otherwise, and refills the
        /// remaining pool to the new rating; values out of range are ignored.
        /// </summary>
        public void setEdge(int e)
        {
            if (e >= 0 && e <= getRaceMaximum(charRace, Attribute.Type.EDG))
            {
                m_edge = e;
                m_remainingEdge = e;
                if (m_onEdgeChange != null)
                {
                    m_onEdgeChange(m_remainingEdge, m_edge);
                }
                InvokeOnChange();
            }
        }

        /// <summary>
        /// Limited to 0 through the current rating. Only OnEdgeChange fires, because the rating
        /// itself does not change.
        /// </summary>
        public void setRemainingEdge(int e)
        {
            if (e >= 0 && e <= m_edge)
            {
                m_remainingEdge = e;
                if (m_onEdgeChange != null)
                {
                    m_onEdgeChange(m_remainingEdge, m_edge);
                }
            }
        }

        /// <summary>
        /// Set Combat Passes 
        /// </summary>
        public void setPasses(int p)
        {
            // Only 1 to 5 passes are accepted; other values are ignored without notice.
            if (p > 0 && p <= 5)
            {
                m_passes = p;
            }
        }

        /// <summary>
        /// Set Attribute 
        /// </summary>
        public void setAttribute(Attribute a)
        {
            // Replaces the stored object chosen by the attribute's own type. EDG and PASS are
            // ignored, and no events are raised, nor are damage boxes or initiative recalculated.
            switch (a.t)
            {
                case (Attribute.Type.BOD):
                    Kon = a;
                    break;
                case (Attribute.Type.AGI):
                    Ges = a;
                    break;
                case (Attribute.Type.REA):
                    Rea = a;
                    break;
                case (Attribute.Type.STR):
                    Str = a;
                    break;
                case (Attribute.Type.CHA):
                    Cha = a;
                    break;
                case (Attribute.Type.INT):
                    Int = a;
                    break;
                case (Attribute.Type.LOG):
                    Log = a;
                    break;
                case (Attribute.Type.WIL):
                    Wil = a;
                    break;
                case (Attribute.Type.INI):
                    Ini = a;
                    break;
                case (Attribute.Type.MAG):
                    Magic = a;
                    break;
                case (Attribute.Type.RES):
                    Resonance = a;
                    break;
                case (Attribute.Type.EDG):
                case (Attribute.Type.PASS):
                    break;
            }
        }

        /// <summary>
        /// Set default limits 
        /// </summary>
        public Race charRace
        {
            get { return m_race; }
            set
            {
                // isInit becomes true only when the race really changes and Kon already exists;
                // events are raised only in that case.
                bool isInit = false;
                // If changing the race (not initialization), maybe update the maximum attribute limits. 
                if (m_race != value && Kon != null)
                {
                    isInit = true;
                    // A maximum is moved only if it still equals the old race's default, so custom
                    // limits survive. Going from NORM to TROLL lifts a BOD maximum of 6 to 10,
                    // while a hand-set maximum of 8 stays 8.
                    if (getRaceMaximum(m_race, Attribute.Type.BOD) == Kon.NaturalMax) { Kon.setNaturalMax(getRaceMaximum(value, Attribute.Type.BOD)); }
                    if (getRaceMaximum(m_race, Attribute.Type.AGI) == Ges.NaturalMax) { Ges.setNaturalMax(getRaceMaximum(value, Attribute.Type.AGI)); }
                    if (getRaceMaximum(m_race, Attribute.Type.REA) == Rea.NaturalMax) { Rea.setNaturalMax(getRaceMaximum(value, Attribute.Type.REA)); }
                    if (getRaceMaximum(m_race, Attribute.Type.STR) == Str.NaturalMax) { Str.setNaturalMax(getRaceMaximum(value, Attribute.Type.STR)); }
                    if (getRaceMaximum(m_race, Attribute.Type.CHA) == Cha.NaturalMax) { Cha.setNaturalMax(getRaceMaximum(value, Attribute.Type.CHA)); }
                    if (getRaceMaximum(m_race, Attribute.Type.INT) == Int.NaturalMax) { Int.setNaturalMax(getRaceMaximum(value, Attribute.Type.INT)); }
                    if (getRaceMaximum(m_race, Attribute.Type.LOG) == Log.NaturalMax) { Log.setNaturalMax(getRaceMaximum(value, Attribute.Type.LOG)); }
                    if (getRaceMaximum(m_race, Attribute.Type.WIL) == Wil.NaturalMax) { Wil.setNaturalMax(getRaceMaximum(value, Attribute.Type.WIL)); }
                    if (getRaceMaximum(m_race, Attribute.Type.INI) == Ini.NaturalMax) { Ini.setNaturalMax(getRaceMaximum(value, Attribute.Type.INI)); }
                    // This adjusts the edge rating itself, not a limit, and only when it sits at
                    // the old race's maximum; the pool is then clamped to the new rating.
                    if (getRaceMaximum(m_race, Attribute.Type.EDG) == m_edge) { m_edge = getRaceMaximum(value, Attribute.Type.EDG); }
                    if (m_remainingEdge > m_edge) { m_remainingEdge = m_edge; }

                }

                // Assigned after the loop above, because those comparisons need the old race.
                m_race = value;

                // don't notify if this is the creation
                if (isInit)
                {
                    if (m_onMetatypeChange != null) { m_onMetatypeChange(this, value); }
                    // Without a custom portrait the placeholder changes with race, so listeners
                    // get the new image; otherwise only a general change is raised.
                    if (base.getPortrait() == null) { InvokeOnPortraitChange(getPortraitExtended()); }
                    else { InvokeOnChange(); }
                }
            }
        }

        /// <summary>
        /// Story, Male, Size and Weight are plain stored values with no validation and no change
        /// notification.
        /// </summary>
        public String Story
        {
            get { return m_story; }
            set { m_story = value; }
        }
        public bool Male
        {
            get { return m_male; }
            set { m_male = value; }
        }
        public float Size
        {
            get { return m_size; }
            set { m_size = value; }
        }
        public float Weight
        {
            get { return m_weight; }
            set { m_weight = value; }
        }
        #endregion

        /// <summary>
        /// Reports the localized metatype name, so it follows charRace.
        /// </summary>
        public override string TypeName
        {
            get { return raceToStringLocale(charRace); }
        }
    }
}
