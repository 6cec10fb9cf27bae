/*
 * Models one game character: attributes with racial maxima, physical and stun damage tracks with
 * overflow, per-turn initiative and passes, an edge pool, and growable arrays of skills, weapons
 * and armor. Damage enters through addDamage, which spills excess stun into physical and excess
 * physical into overflow. It then calls setDamage, which clamps the tracks, shifts current
 * initiative by the change in wound modifier and raises events for listeners. startNewCombatTurn
 * rolls initiative through DicePoolServiceProvider using the same damage and encumbrance
 * modifiers; for an unconscious character it instead advances the bleeding-out overflow. Armor
 * totals and the encumbrance modifier are computed on demand from the active armor pieces, and
 * each added armor's OnChange is wired to armorChanged so edits are reported through
 * OnArmorChange.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Squad_Manager
{
    /// <summary>
    /// The skill, weapon and armor arrays start null and grow by one slot per add; the count and
    /// index getters treat null as empty.
    /// </summary>
    public class Character
    {
        /// <summary>
        /// raceToString and getRaceMaximum both switch on these values, so a new race needs a case
        /// in each.
        /// </summary>
        public enum Race { NORM = 0, DWARF = 1, ORC = 2, ELF = 3, TROLL = 4 };

        /// <summary>
        /// The constructor never sets m_awakened, so a new character holds the default value
        /// MUNDANE until setMagicalStatus is called; isMundane compares against that value.
        /// </summary>
        public enum Awakened
        {
            MUNDANE = 0,
            ADEPT = 1,
            MYSTIC_ADEPT = 2,
            MAGICIAN = 3,
            TECHONMANCER = 4,
            ODDITY = 5
        };

        /// <summary>
        /// Starts from 6 and overrides per race. INI is derived as the REA maximum plus the INT
        /// maximum, e.g. a troll gets 6 + 5 = 11 and a dwarf 5 + 6 = 11.
        /// </summary>
        public static int getRaceMaximum(Race race, Attribute.Type attribute)
        {
            if (attribute == Attribute.Type.INI)
            {
                // The recursion ends because REA and INT both take the else branch.
                return getRaceMaximum(race, Attribute.Type.REA) + getRaceMaximum(race, Attribute.Type.INT);
            }
            else
            {
                // Default for every race and attribute pair not overridden below, including MAG
                // and the other non-body types.
                int maximum = 6;
                switch (race)
                {
                    case Race.NORM:
                        // Only norms get a higher EDG maximum; every other race keeps 6 for EDG.
                        if (attribute == Attribute.Type.EDG) maximum = 7;
                        break;
                    case Race.DWARF:
                        switch (attribute)
                        {
                            case Attribute.Type.KON:
                                maximum = 7;
                                break;
                            case Attribute.Type.REA:
                                maximum = 5;
                                break;
                            case Attribute.Type.WIL:
                                maximum = 7;
                                break;
                            case Attribute.Type.STR:
                                maximum = 8;
                                break;
                        }
                        break;
                    case Race.ORC:
                        switch (attribute)
                        {
                            case Attribute.Type.KON:
                                maximum = 9;
                                break;
                            case Attribute.Type.STR:
                                maximum = 8;
                                break;
                            case Attribute.Type.CHA:
                                maximum = 5;
                                break;
                            case Attribute.Type.LOG:
                                maximum = 5;
                                break;
                        }
                        break;
                    case Race.ELF:
                        if (attribute == Attribute.Type.GES) maximum = 7;
                        else if (attribute == Attribute.Type.CHA) maximum = 8;
                        break;
                    case Race.TROLL:
                        switch (attribute)
                        {
                            case Attribute.Type.KON:
                                maximum = 10;
                                break;
                            case Attribute.Type.GES:
                                maximum = 5;
                                break;
                            case Attribute.Type.STR:
                                maximum = 10;
                                break;
                            case Attribute.Type.CHA:
                                maximum = 4;
                                break;
                            // INT and LOG share one case, so both get 5 for trolls.
                            case Attribute.Type.INT:
                            case Attribute.Type.LOG:
                                maximum = 5;
                                break;
                        }
                        break;
                }
                return maximum;
            }
        }

        /// <summary>
        /// Returns the German display name; the default branch is reached only by an integer cast
        /// to Race outside 0 to 4.
        /// </summary>
        public static String raceToString(Race r)
        {
            switch (r)
            {
                case Race.NORM:
                    return "Norm";
                case Race.DWARF:
                    return "Zwerg";
                case Race.ORC:
                    return "Ork";
                case Race.ELF:
                    return "Elf";
                case Race.TROLL:
                    return "Troll";
                default:
                    return "FEHLER: falsche Rasse!";
            }
        }

        /// <summary>
        /// Same pattern as raceToString; the default branch covers values cast from outside 0 to 5.
        /// </summary>
        public static String awakenedToString(Awakened a)
        {
            switch (a)
            {
                case Awakened.MUNDANE:
                    return "Mundan";
                case Awakened.ADEPT:
                    return "Adept";
                case Awakened.MYSTIC_ADEPT:
                    return "Mystischer Adept";
                case Awakened.MAGICIAN:
                    return "Magier";
                case Awakened.TECHONMANCER:
                    return "Technomancer";
                case Awakened.ODDITY:
                    return "Kuriosität";
                default:
                    return "FEHLER: falscher Status!";
            }
        }

        #region Events
        /// <summary>
        /// OnDamageChange handlers receive physical, stun and overflow, in that order, after
        /// clamping.
        /// </summary>
        public event CharacterDamageChangedEventHandler OnDamageChange;
        /// <summary>
        /// Every raise in this class passes the current initiative first and the remaining passes
        /// second.
        /// </summary>
        public event CharacterInitiativeChangedEventHandler OnInitiativeChange;
        /// <summary>
        /// Raised with total ballistic first and total impact second, both computed by
        /// getCurrentTotalArmor after the change.
        /// </summary>
        public event CharacterArmorChangedEventHandler OnArmorChange;
        /// <summary>
        /// Receives the remaining edge pool first and the permanent edge rating second.
        /// </summary>
        public event CharacterEdgeChangedEventHandler OnEdgeChange;
        public event CharacterPortraitChangedEventHandler OnPortraitChange;
        #endregion

        #region Member Variables

        protected String m_characterName;
        protected String m_story;
        protected String m_portraitFilename;
        protected Image m_portrait;
        protected Race m_race;
        protected Awakened m_awakened;
        protected Boolean m_male;
        protected float m_size;
        protected float m_weight;
        /// <summary>
        /// Filled physical boxes, kept within 0 to getDamageBoxes(false) by setDamage.
        /// </summary>
        protected int m_damage;
        /// <summary>
        /// Filled stun boxes, kept within 0 to getDamageBoxes(true) by setDamage.
        /// </summary>
        protected int m_stunDamage;
        /// <summary>
        /// Boxes beyond the full physical track; the character counts as dead once this exceeds
        /// KON.
        /// </summary>
        protected int m_damageOverflow;
        /// <summary>
        /// Combat turns left before the next overflow box is added while bleeding out. setDamage
        /// resets it to KON, and it is reset again after each added box.
        /// </summary>
        protected int m_damageOverflowTurnCounter;
        protected int m_currentIni;
        /// <summary>
        /// Passes left this turn: filled from m_passes at turn start and reduced by startNextPass.
        /// </summary>
        protected int m_remainingPasses;
        protected int m_passes;
        /// <summary>
        /// m_edge is the permanent rating and m_remainingEdge the spendable pool; useEdge lowers
        /// only the pool, burnEdge lowers both.
        /// </summary>
        protected int m_edge;
        protected int m_remainingEdge;
        /// <summary>
        /// Set to 6.0 by the constructor. It is only read through getEssence and as the rounded
        /// ESS_ROUND value.
        /// </summary>
        protected float m_essence;
        /// <summary>
        /// The magic rating has no stored Attribute object; getAttribute wraps it in a new one on
        /// each call.
        /// </summary>
        protected int m_magic;
        protected Attribute Kon;
        protected Attribute Ges;
        protected Attribute Rea;
        protected Attribute Str;
        protected Attribute Cha;
        protected Attribute Int;
        protected Attribute Log;
        protected Attribute Wil;
        protected Attribute Ini;
        protected Skill[] m_skills;
        protected Weapon[] m_weapons;

        /// <summary>
        /// Not initialised by the constructor, so it stays null until the first addArmor; every
        /// armor reader checks for null first.
        /// </summary>
        protected Armor[] m_armors;
        protected Weapon m_activeWeapon;

        #endregion
         
        /// <summary>
        /// The remaining edge starts equal to Edge and essence at 6.0. The skill and weapon arrays
        /// start null, and damage, initiative, passes left and magic start at zero, so both damage
        /// tracks begin empty.
        /// </summary>
        public Character(String characterName, Race race, Attribute Kon, Attribute Ges, Attribute Rea, Attribute Str, Attribute Cha, Attribute Int, Attribute Log, Attribute Wil, Attribute Initiative, int Edge, int Passes)
        {
            m_characterName = characterName;
            m_story = "";
            m_portraitFilename = null;
            m_portrait = null;
            m_race = race;
            m_passes = Passes;
            m_edge = Edge;
            m_remainingEdge = Edge;
            m_essence = 6.0f;
            this.Kon = Kon;
            this.Ges = Ges;
            this.Rea = Rea;
            this.Str = Str;
            this.Cha = Cha;
            this.Int = Int;
            this.Log = Log;
            this.Wil = Wil;
            this.Ini = Initiative;
            m_skills = null;
            m_weapons = null;
        }

        public Image getPortrait()
        {
            return m_portrait;
        }

        /// <summary>
        /// Notifies listeners with the new image. The filename is kept separately, and
        /// setPortraitFilename neither raises an event nor loads anything.
        /// </summary>
        public void setPortrait(Image p)
        {
            m_portrait = p;
            if(OnPortraitChange != null) OnPortraitChange(p);
        }

        public String getPortraitFilename()
        {
            return m_portraitFilename;
        }

        public void setPortraitFilename(String fn)
        {
            m_portraitFilename = fn;
        }

        /// <summary>
        /// Returns the stored Attribute for the body and mind types and INI. MAG is wrapped in a
        /// new Attribute built from m_magic, so changes made to that object reach m_magic only if
        /// passed back through setAttribute. EDG, PASS and any other type get a new Attribute
        /// constructed with zeros.
        /// </summary>
        public Attribute getAttribute(Attribute.Type type)
        {
            Attribute att;
            switch (type)
            {
                case Attribute.Type.KON:
                    att = Kon;
                    break;
                case Attribute.Type.GES:
                    att = Ges;
                    break;
                case Attribute.Type.REA:
                    att = Rea;
                    break;
                case Attribute.Type.STR:
                    att = Str;
                    break;
                case Attribute.Type.CHA:
                    att = Cha;
                    break;
                case Attribute.Type.INT:
                    att = Int;
                    break;
                case Attribute.Type.LOG:
                    att = Log;
                    break;
                case Attribute.Type.WIL:
                    att = Wil;
                    break;
                case Attribute.Type.INI:
                    att = Ini;
                    break;
                case Attribute.Type.MAG:
                    att = new Attribute(12, m_magic,m_magic,type);
                    break;
                case Attribute.Type.EDG:
                case Attribute.Type.PASS:
                default:
                    att = new Attribute(0, 0,0,type);
                    break;
            }
            return att;
        }

        /// <summary>
        /// For Attribute-backed types, naturalOnly selects the natural value instead of the
        /// augmented one. EDG, PASS and MAG read plain int fields and ignore the flag, and EDG
        /// yields the permanent rating, not the remaining pool. RES and unlisted types return 0.
        /// </summary>
        public int getAttributeValue(Attribute.Type type, bool naturalOnly)
        {
            int val = 0;
            switch (type)
            {
                case Attribute.Type.KON:
                    val = (naturalOnly) ? Kon.getNaturalValue() : Kon.getValue();
                    break;
                case Attribute.Type.GES:
                    val = (naturalOnly) ? Ges.getNaturalValue() : Ges.getValue();
                    break;
                case Attribute.Type.REA:
                    val = (naturalOnly) ? Rea.getNaturalValue() : Rea.getValue();
                    break;
                case Attribute.Type.STR:
                    val = (naturalOnly) ? Str.getNaturalValue() : Str.getValue();
                    break;
                case Attribute.Type.CHA:
                    val = (naturalOnly) ? Cha.getNaturalValue() : Cha.getValue();
                    break;
                case Attribute.Type.INT:
                    val = (naturalOnly) ? Int.getNaturalValue() : Int.getValue();
                    break;
                case Attribute.Type.LOG:
                    val = (naturalOnly) ? Log.getNaturalValue() : Log.getValue();
                    break;
                case Attribute.Type.WIL:
                    val = (naturalOnly) ? Wil.getNaturalValue() : Wil.getValue();
                    break;
                case Attribute.Type.EDG:
                    val = m_edge;
                    break;
                case Attribute.Type.INI:
                    val = (naturalOnly) ? Ini.getNaturalValue() : Ini.getValue();
                    break;
                case Attribute.Type.PASS:
                    val = m_passes;
                    break;
                case Attribute.Type.MAG:
                    val = m_magic;
                    break;
                case Attribute.Type.RES:
                    break;
                case Attribute.Type.ESS_ROUND:
                    // Math.Round on the essence uses the .NET default of rounding halves to even,
                    // so 5.5 gives 6 but 4.5 gives 4.
                    val = (int)Math.Round(m_essence);
                    break;
            }
            return val;
        }

        /// <summary>
        /// Shorthand for the augmented value.
        /// </summary>
        public int getAttributeValue(Attribute.Type type)
        {
            int val = getAttributeValue(type, false);
            return val;
        }

        /// <summary>
        /// Only Attribute-backed types report a maximum; EDG and every other type fall through to
        /// 0.
        /// </summary>
        public int getAttributeMaximum(Attribute.Type type, bool naturalOnly)
        {
            int val = 0;
            switch (type)
            {
                case Attribute.Type.KON:
                    val = (naturalOnly) ? Kon.getNaturalMax() : Kon.getAugmentedMax();
                    break;
                case Attribute.Type.GES:
                    val = (naturalOnly) ? Ges.getNaturalMax() : Ges.getAugmentedMax();
                    break;
                case Attribute.Type.REA:
                    val = (naturalOnly) ? Rea.getNaturalMax() : Rea.getAugmentedMax();
                    break;
                case Attribute.Type.STR:
                    val = (naturalOnly) ? Str.getNaturalMax() : Str.getAugmentedMax();
                    break;
                case Attribute.Type.CHA:
                    val = (naturalOnly) ? Cha.getNaturalMax() : Cha.getAugmentedMax();
                    break;
                case Attribute.Type.INT:
                    val = (naturalOnly) ? Int.getNaturalMax() : Int.getAugmentedMax();
                    break;
                case Attribute.Type.LOG:
                    val = (naturalOnly) ? Log.getNaturalMax() : Log.getAugmentedMax();
                    break;
                case Attribute.Type.WIL:
                    val = (naturalOnly) ? Wil.getNaturalMax() : Wil.getAugmentedMax();
                    break;
                case Attribute.Type.EDG:
                    break;
                case Attribute.Type.INI:
                    val = (naturalOnly) ? Ini.getNaturalMax() : Ini.getAugmentedMax();
                    break;
            }
            return val;
        }

        public int getRemainingEdge()
        {
            return m_remainingEdge;
        }

        /// <summary>
        /// Spends one point from the pool and reports the new state. It returns false without
        /// raising an event when the pool is empty.
        /// </summary>
        public bool useEdge()
        {
            if (m_remainingEdge > 0)
            {
                m_remainingEdge -= 1;
                if (OnEdgeChange != null) OnEdgeChange(m_remainingEdge, m_edge);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires both the pool and the permanent rating to be positive, so a character who has
        /// spent the whole pool cannot burn a point until it is refilled by setEdge.
        /// </summary>
        public bool burnEdge()
        {
            if (m_remainingEdge > 0 && m_edge > 0)
            {
                m_remainingEdge -= 1;
                m_edge -= 1;
                if (OnEdgeChange != null) OnEdgeChange(m_remainingEdge, m_edge);
                return true;
            }
            return false;
        }

        public float getEssence()
        {
            return m_essence;
        }

        public bool isMundane()
        {
            return m_awakened == Awakened.MUNDANE;
        }

        public Awakened getMagicalStatus()
        {
            return m_awakened;
        }

        /// <summary>
        /// Call once per combat turn, before passes are taken. A conscious character rolls
        /// initiative and regains all passes; an unconscious one gets neither and, if alive with a
        /// full physical track, gains one overflow box every KON turns. OnInitiativeChange is
        /// raised in both branches.
        /// </summary>
        public void startNewCombatTurn()
        {
            DicePoolServiceProvider.TestResult combatTurn = null;

            if (!isUnconscious())
            {
                // roll new initiative
                combatTurn = DicePoolServiceProvider.DicePool.rollSuccessTest(0, Ini.getValue(), 0, 0, getDamageModifier() + getEncumbranceModifier());
                // Current initiative is the INI value plus the hits plus the negative damage and
                // encumbrance modifiers. For example, INI 9 with 3 hits, a damage modifier of -1
                // and encumbrance of -2 gives 9 + 3 - 1 - 2 = 9.
                m_currentIni = Ini.getValue() + combatTurn.totalHits + getDamageModifier() + getEncumbranceModifier();
                m_remainingPasses = m_passes;
                // A critical glitch costs one pass, but only when more than one is available, so
                // the count never drops below one here.
                if (combatTurn.wasCriticalGlitch && m_remainingPasses > 1) m_remainingPasses--;
            }
            else
            {
                // set Ini and Passes to 0
                m_currentIni = 0;
                m_remainingPasses = 0;
                // unconsciouss and not dead? increase overflow
                if (!isDead() && m_damage == getDamageBoxes(false))
                {
                    // With KON 3, the counter left at 3 by setDamage goes 2, 1, 0, so the third
                    // turn adds an overflow box and restarts the count at 3. Stun-only
                    // unconsciousness never adds overflow, because this branch requires a full
                    // physical track.
                    m_damageOverflowTurnCounter--;
                    if (m_damageOverflowTurnCounter <= 0)
                    {
                        m_damageOverflow++;
                        m_damageOverflowTurnCounter = Kon.getValue();
                        if (OnDamageChange != null) OnDamageChange(m_damage, m_stunDamage, m_damageOverflow);
                    }
                }
            }
            // ini holds the remaining passes and passes holds the current initiative, so the event
            // receives current initiative first and remaining passes second.
            int ini = m_remainingPasses;
            int passes = m_currentIni;
            if (OnInitiativeChange != null) OnInitiativeChange(passes, ini);
        }

        /// <summary>
        /// Floored at zero, so calls after the last pass leave 0, and hasFurtherActionsThisTurn
        /// then reports false.
        /// </summary>
        public void startNextPass()
        {
            m_remainingPasses--;
            if (m_remainingPasses < 0) m_remainingPasses = 0;
        }

        public bool hasFurtherActionsThisTurn()
        {
            return m_remainingPasses >= 1;
        }

        public int getCurrentIni()
        {
            return m_currentIni;
        }

        public int getRemainingPasses()
        {
            return m_remainingPasses;
        }

        /// <summary>
        /// Overrides initiative directly, without raising OnInitiativeChange or checking
        /// consciousness.
        /// </summary>
        public void setCurrentIni(int ini)
        {
            m_currentIni = ini;
            return;
        }

        /// <summary>
        /// Absolute setter, used by addDamage and also callable directly. It clamps both tracks to
        /// 0 through their box counts and overflow to at least 0, and resets the bleeding-out
        /// counter. If the character was conscious before, it shifts current initiative by the
        /// change in damage modifier. OnDamageChange fires on every call; OnInitiativeChange fires
        /// only when the modifier changed.
        /// </summary>
        public void setDamage(int physical, int stun, int overflow)
        {
            // save old modifier and status, for comparison with new state
            int mod = getDamageModifier();
            bool unconscious = isUnconscious();
            
            // set new value
            m_damage = physical;
            if (m_damage < 0) m_damage = 0;
            // Damage beyond the track is cut off here rather than carried into overflow; only
            // addDamage turns the excess into overflow.
            if (m_damage > getDamageBoxes(false)) m_damage = getDamageBoxes(false);
            m_stunDamage = stun;
            if (m_stunDamage < 0) m_stunDamage = 0;
            if (m_stunDamage > getDamageBoxes(true)) m_stunDamage = getDamageBoxes(true);
            m_damageOverflow = overflow;
            if (m_damageOverflow < 0) m_damageOverflow = 0;
            // Every damage update restarts the bleeding-out countdown from the augmented KON.
            m_damageOverflowTurnCounter = Kon.getValue();

            // get change in modifier
            int newMod = getDamageModifier() - mod;

            // only if the modifier changed and the character was conscious before
            if( newMod != 0 && !unconscious)
            {
                // add change in modifier to current initiative
                m_currentIni += newMod;
                // if initiative is used up or the character went unconscious, reset initiative and passes
                if (m_currentIni <= 0 || isUnconscious())
                {
                    // Reached when the penalty uses up initiative or the new damage filled a
                    // track. For example, initiative 2 with physical going from 5 to 6 (modifier
                    // -1 to -2) leaves 1 and skips this. Filling a track instead swings the
                    // modifier to -30 and lands here, zeroing passes as well.
                    m_currentIni = 0;
                    m_remainingPasses = 0;
                    
                }

                int ini = m_remainingPasses;
                int passes = m_currentIni;
                if (OnInitiativeChange != null) OnInitiativeChange(passes, ini);
                
            }
            if (OnDamageChange != null) OnDamageChange(m_damage, m_stunDamage, m_damageOverflow);
        }
        /// <summary>
        /// Relative damage with spill-over. With 10 stun boxes and 11 physical: stun 8 + 4 leaves
        /// stun at 10 and adds 2 physical; physical 10 + 2 then fills the 11 boxes and adds 1
        /// overflow. Negative amounts pass through and are clamped at zero by setDamage.
        /// </summary>
        public void addDamage(int physical, int stun)
        {
            int newPhysical;
            int newOverflow = m_damageOverflow;
            int newStun = m_stunDamage + stun;
            if (newStun > getDamageBoxes(true))
            {
                // handle overflow
                physical += newStun - getDamageBoxes(true);
                newStun = getDamageBoxes(true);
            }

            newPhysical = m_damage + physical;
            if (newPhysical > getDamageBoxes(false))
            {
                // handle overflow
                newOverflow += newPhysical - getDamageBoxes(false);
                newPhysical = getDamageBoxes(false);
            }
            setDamage(newPhysical, newStun, newOverflow);

        }

        /// <summary>
        /// The damage modifier applies to any attribute, and the encumbrance modifier is added only
        /// for GES and REA. While unconscious, the result is just the flat -30.
        /// </summary>
        public int getTotalModifiers(Attribute.Type att)
        {
            int mod = getDamageModifier();
            if (!isUnconscious())
            {
                if (att == Attribute.Type.GES) mod += getEncumbranceModifier();
                else if (att == Attribute.Type.REA) mod += getEncumbranceModifier();
            }
            return mod;
        }

        /// <summary>
        /// Like the per-attribute variant, but adds encumbrance whatever the attribute.
        /// </summary>
        public int getTotalModifiers()
        {
            int mod = getDamageModifier();
            if (!isUnconscious())
            {
                mod += getEncumbranceModifier();
            }
            return mod;
        }

        // neg. Modifier.
        public int getDamageModifier()
        {
            // Integer division makes each full three boxes cost one point: stun 5 and physical 7
            // give -1 + -2 = -3. Unconscious or dead characters get a flat -30.
            return (!isUnconscious()) ? -(m_stunDamage / 3) + -(m_damage / 3) : -30;
        }

        // neg. Modifier
        public int getEncumbranceModifier()
        {
            // Sums ballistic and impact over all active armor, unlike getCurrentTotalArmor, which
            // counts only the best non-additive piece. The sums are compared against the augmented
            // KON.
            if (m_armors == null) return 0;

            int ball = 0;
            int impact = 0;
            foreach (Armor a in m_armors)
            {
                if (a.IsActive)
                {
                    ball += a.Ballistic;
                    impact += a.Impact;
                }
            }

            return getHypotheticalEncumbranceModifier(getAttributeValue(Attribute.Type.KON), ball, impact);
        }

        /// <summary>
        /// Static, so a loadout can be previewed without a character. Each of ballistic and impact
        /// that exceeds twice the constitution costs half the excess, rounded up. Example:
        /// constitution 3, ballistic 9, impact 7 give excesses of 3 and 1, hence -2 and -1, for a
        /// total of -3. Values at or under the limit cost nothing.
        /// </summary>
        public static int getHypotheticalEncumbranceModifier(int constitution, int ballistic, int impact)
        {
            // Mod 1 = ballistic - 2*Constitution; rounded up; half (rounded up)
            int ball = ballistic - (constitution*2);
            int kin = impact - (constitution*2);
            int mod = 0;
            if (ball > 0)
            {
                // Adding 1 before integer division rounds a positive excess up, e.g. 3 becomes 4 /
                // 2 = 2.
                ball += 1;
                ball /= 2;
                mod -= ball;
            }
            if (kin > 0)
            {
                kin += 1;
                kin /= 2;
                mod -= kin;
            }
            return mod;
        }

        /// <summary>
        /// True when dead or when either track holds exactly its box count; setDamage clamps to
        /// that count, so a full track compares equal.
        /// </summary>
        public bool isUnconscious()
        {
            return isDead() || m_damage == getDamageBoxes(false) || m_stunDamage == getDamageBoxes(true);
        }

        /// <summary>
        /// Dead only once overflow strictly exceeds the augmented KON, so with KON 4 the fifth
        /// overflow box kills.
        /// </summary>
        public bool isDead()
        {
            return m_damageOverflow > Kon.getValue();
        }

        // calculates the number of Damage Boxes
        public int getDamageBoxes(bool stunDamage)
        {
            // 8 plus half the attribute, rounded half up: KON 5 gives 8 + 3 = 11 and KON 4 gives 8
            // + 2 = 10. Augmented values are used, so the box count follows changes in
            // augmentation.
            int boxes = 8;
            if (stunDamage)
            {
                // half of WIL, kaufmännisch gerundet
                boxes += (int)(Wil.getValue() / 2.0 + 0.5);
            }
            else
            {
                // half of KON, kaufmännisch gerundet
                boxes += (int)(Kon.getValue() / 2.0 + 0.5);
            }

            return boxes;
        }

        public int getCurrentDamage(bool stunDamage)
        {
            return (stunDamage) ? m_stunDamage : m_damage;
        }

        public int getCurrentOverflow()
        {
            return m_damageOverflow;
        }

        /// <summary>
        /// Each call grows the array by exactly one slot. A null skill is accepted and stored.
        /// </summary>
        public void addSkill(Skill newSkill)
        {
            if (m_skills == null)
            {
                m_skills = new Skill[1];
            }
            else
            {
                Array.Resize<Skill>(ref m_skills, m_skills.Length + 1);
            }
            m_skills[m_skills.Length - 1] = newSkill;
        }

        public int getNbOfSkills()
        {
            return (m_skills == null) ? 0 : m_skills.Length;
        }

        /// <summary>
        /// Returns null for an empty list or an out-of-range index instead of throwing.
        /// </summary>
        public Skill getSkill(int idx)
        {
            if (m_skills == null || idx >= m_skills.Length || idx < 0)
            {
                return null;
            }
            else
            {
                return m_skills[idx];
            }
        }

        /// <summary>
        /// Case-insensitive lookup by name. A match on a member of a skill group returns the group
        /// skill itself, not the member, and the search stops at the first top-level entry that
        /// matches.
        /// </summary>
        public Skill searchSkill(String name)
        {
            Skill sk = null;
            for (int i = 0; i < getNbOfSkills(); i++)
            {
                Skill s = getSkill(i);
                if (s.getName().Equals(name, StringComparison.OrdinalIgnoreCase)) sk = s;
                else if (s.isGroup())
                {
                    foreach (Skill s2 in s.Group)
                    {
                        if (s2.getName().Equals(name, StringComparison.OrdinalIgnoreCase)) sk = s;
                    }
                }
                if (sk != null) break;
            }

            return sk;
        }

        /// <summary>
        /// A top-level skill is removed directly. Removing a member of a group dissolves the group:
        /// every other member is appended as a standalone skill with the group's rank, then the
        /// group entry is removed. Needs at least one skill added first, since the array is read
        /// without a null check.
        /// </summary>
        public void removeSkill(Skill sk)
        {
            for (int i = 0; i < m_skills.Length; i++)
            {
                Skill s = m_skills[i];
                if (s == sk)
                {
                    removeSkill(i);
                    return;
                }
                else if (s.isGroup())
                {
                    foreach (Skill s2 in s.Group)
                    {
                        if (s2 == sk)
                        {
                            foreach (Skill s3 in s.Group)
                            {
                                if (s3 != sk)
                                {
                                    s3.Rank = s.Rank;
                                    addSkill(s3);
                                }
                            }
                            // The members were appended after index i, so removing index i
                            // afterwards shifts them down without touching the wrong entry.
                            removeSkill(i);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shifts later entries down, keeping skill order. Only the null array is handled, so idx
        /// must be within range.
        /// </summary>
        public Skill removeSkill(int idx)
        {
            if (m_skills == null)
            {
                return null;
            }
            else
            {
                Skill delete = m_skills[idx];

                for (int i = idx; i < m_skills.Length - 1; i++)
                {
                    m_skills[i] = m_skills[i + 1];
                }
                Array.Resize<Skill>(ref m_skills, m_skills.Length - 1);

                return delete;
            }
        }

        /// <summary>
        /// A null weapon is ignored; otherwise it uses the same grow-by-one scheme as addSkill.
        /// </summary>
        public void addWeapon(Weapon newWeapon)
        {
            if (newWeapon == null) return;
            if (m_weapons == null)
            {
                m_weapons = new Weapon[1];
            }
            else
            {
                Array.Resize<Weapon>(ref m_weapons, m_weapons.Length + 1);
            }
            m_weapons[m_weapons.Length - 1] = newWeapon;
        }

        public int getNbOfWeapons()
        {
            return (m_weapons == null) ? 0 : m_weapons.Length;
        }

        public Weapon getWeapon(int idx)
        {
            if (m_weapons == null || idx >= m_weapons.Length || idx < 0)
            {
                return null;
            }
            else
            {
                return m_weapons[idx];
            }
        }

        /// <summary>
        /// Removes the first entry that is the same object; the weapon array must already exist.
        /// </summary>
        public void removeWeapon(Weapon weapon)
        {
            for (int i = 0; i < m_weapons.Length; i++)
            {
                if (m_weapons[i] == weapon)
                {
                    removeWeapon(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Moves the last weapon into the freed slot before shrinking, so order is not kept:
        /// removing index 0 of [A, B, C] leaves [C, B]. It clears activeWeapon when that weapon is
        /// the one removed.
        /// </summary>
        public Weapon removeWeapon(int idx)
        {
            Weapon delete = null;
            if (m_weapons == null || idx >= m_weapons.Length || idx < 0)
            {
                return null;
            }
            else
            {
                delete = m_weapons[idx];
                m_weapons[idx] = m_weapons[m_weapons.Length - 1];
                Array.Resize<Weapon>(ref m_weapons, m_weapons.Length - 1);
                if (delete == m_activeWeapon) m_activeWeapon = null;
                return delete;
            }
        }

        /// <summary>
        /// The setter does not check that the weapon is in this character's inventory.
        /// </summary>
        public Weapon activeWeapon
        {
            get { return m_activeWeapon; }
            set { m_activeWeapon = value; }
        }

        /// <summary>
        /// Subscribes armorChanged to the new armor's OnChange, so later edits to that piece are
        /// reported. OnArmorChange is raised at once only if the piece is active, with totals that
        /// already include it.
        /// </summary>
        public void addArmor(Armor newArmor)
        {
            if (newArmor == null) return;
            if (m_armors == null)
            {
                m_armors = new Armor[1];
            }
            else
            {
                Array.Resize<Armor>(ref m_armors, m_armors.Length + 1);
            }
            newArmor.OnChange += new Armor.ArmorChangedHandler(armorChanged);
            m_armors[m_armors.Length - 1] = newArmor;
            if (newArmor.IsActive)
            {
                int oldImpact = getCurrentTotalArmor(false);
                int oldBall = getCurrentTotalArmor(true);
                if (OnArmorChange != null) OnArmorChange(oldBall, oldImpact);
            }
        }

        public int getNbOfArmor()
        {
            return (m_armors == null) ? 0 : m_armors.Length;
        }

        public Armor getArmor(int idx)
        {
            if (m_armors == null || idx >= m_armors.Length || idx < 0)
            {
                return null;
            }
            else
            {
                return m_armors[idx];
            }
        }

        /// <summary>
        /// Compares by reference and removes only the first match.
        /// </summary>
        public void removeArmor(Armor weapon)
        {
            if (m_armors == null) return;
            for (int i = 0; i < m_armors.Length; i++)
            {
                if (m_armors[i] == weapon)
                {
                    removeArmor(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same swap-with-last removal as weapons. It unsubscribes armorChanged, which
        /// works with a new delegate instance because delegate removal matches by target and
        /// method. If the piece was active, it reports totals that no longer include it.
        /// </summary>
        public Armor removeArmor(int idx)
        {
            Armor delete = null;
            if (m_armors == null || idx >= m_armors.Length || idx < 0)
            {
                return null;
            }
            else
            {
                delete = m_armors[idx];
                m_armors[idx] = m_armors[m_armors.Length - 1];
                Array.Resize<Armor>(ref m_armors, m_armors.Length - 1);
                delete.OnChange -= new Armor.ArmorChangedHandler(armorChanged);
                if (delete.IsActive)
                {
                    int oldImpact = getCurrentTotalArmor(false);
                    int oldBall = getCurrentTotalArmor(true);
                    if (OnArmorChange != null) OnArmorChange(oldBall, oldImpact);
                }
                return delete;
            }
        }

        /// <summary>
        /// Handler for each owned armor's OnChange; it forwards the recomputed totals, ballistic
        /// first.
        /// </summary>
        public void armorChanged(Armor sender)
        {
            int oldImpact = getCurrentTotalArmor(false);
            int oldBall = getCurrentTotalArmor(true);
            if (OnArmorChange != null) OnArmorChange(oldBall, oldImpact);
        }

        public int getCurrentTotalBallistic()
        {
            return getCurrentTotalArmor(true);
        }

        public int getCurrentTotalImpact()
        {
            return getCurrentTotalArmor(false);
        }

        /// <summary>
        /// Non-additive pieces do not stack: only the highest value counts, chosen per type, so
        /// ballistic and impact may come from different pieces, and additive pieces are summed on
        /// top. Example: jacket 8/6 and coat 6/7, both non-additive, plus an additive helmet 1/1
        /// give ballistic 8 + 1 = 9 and impact 7 + 1 = 8. Inactive pieces are skipped.
        /// </summary>
        public int getCurrentTotalArmor(bool isBallistic)
        {
            if (m_armors == null)
            {
                return 0;
            }
            else
            {
                int now;
                int bestBallistic = 0;
                int bestImpact = 0;
                int additiveBallistic = 0;
                int additiveImpact = 0;

                foreach(Armor a in m_armors)
                {
                    if (a.IsActive)
                    {
                        if (a.IsAdditive)
                        {
                            additiveBallistic += a.Ballistic;
                            additiveImpact += a.Impact;
                        }
                        else
                        {
                            if (a.Ballistic > bestBallistic) bestBallistic = a.Ballistic;
                            if (a.Impact > bestImpact) bestImpact = a.Impact;
                        }
                    }
                }

                now = bestBallistic + additiveBallistic;
                if (!isBallistic) now = bestImpact + additiveImpact;

                return now;
            }
        }

        /// <summary>
        /// Totals each protection over all active armor, additive or not, and returns the requested
        /// one; an unlisted type, or no armor, gives 0.
        /// </summary>
        public int getCurrentArmorModChemical(Armor.ModificationType type)
        {
            if (m_armors == null)
            {
                return 0;
            }
            else
            {
                int chem = 0, fire = 0, insul = 0, non = 0, therm = 0;

                foreach (Armor a in m_armors)
                {
                    if (a.IsActive)
                    {
                        chem += a.ChemicalProtection;
                        fire += a.FireResistance;
                        insul += a.Insulation;
                        non += a.Nonconductivity;
                        therm += a.ThermalDamping;
                    }
                }

                switch (type)
                {
                    case Armor.ModificationType.ChemicalProtection:
                        return chem;
                    case Armor.ModificationType.FireResistance:
                        return fire;
                    case Armor.ModificationType.Insulation:
                        return insul;
                    case Armor.ModificationType.Nonconductivity:
                        return non;
                    case Armor.ModificationType.ThermalDamping:
                        return therm;

                }
                return 0;

            }

        }
        #region Update Values
        // setters and getters

        public void setMagicalStatus(Awakened a)
        {
            m_awakened = a;
        }

        public void setMagic(int m)
        {
            m_magic = m;
        }

        /// <summary>
        /// Also refills the remaining pool to the new rating.
        /// </summary>
        public void setEdge(int e)
        {
            m_edge = e;
            m_remainingEdge = e;
        }

        /// <summary>
        /// Takes effect at the next startNewCombatTurn; the passes left this turn are not changed.
        /// </summary>
        public void setPasses(int p)
        {
            m_passes = p;
        }

        /// <summary>
        /// Routes by the attribute's own type field. MAG copies only the value into m_magic, while
        /// EDG, PASS and other types are ignored.
        /// </summary>
        public void setAttribute(Attribute a)
        {
            switch (a.t)
            {
                case Attribute.Type.KON:
                    Kon = a;
                    break;
                case Attribute.Type.GES:
                    Ges = a;
                    break;
                case Attribute.Type.REA:
                    Rea = a;
                    break;
                case Attribute.Type.STR:
                    Str = a;
                    break;
                case Attribute.Type.CHA:
                    Cha = a;
                    break;
                case Attribute.Type.INT:
                    Int = a;
                    break;
                case Attribute.Type.LOG:
                    Log = a;
                    break;
                case Attribute.Type.WIL:
                    Wil = a;
                    break;
                case Attribute.Type.INI:
                    Ini = a;
                    break;
                case Attribute.Type.MAG:
                    m_magic = a.getValue();
                    break;
            }
        }
        #endregion
        #region Properties
        public String Name
        {
            get { return m_characterName; }
            set { m_characterName = value; }
        }

        /// <summary>
        /// Changing the race does not touch the stored attributes.
        /// </summary>
        public Race charRace
        {
            get { return m_race; }
            set { m_race = value; }
        }

        public String Story
        {
            get { return m_story; }
            set { m_story = value; }
        }

        public Boolean Male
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

    }
}
