/*
 * Builds randomized NPC characters from an NpcGeneratorData dataset, using generator tables that
 * are read once from an XML file into static fields shared by every instance. Each public
 * get…FromDataset method picks a race, generates attributes, draws skills from a weighted skill
 * set, and then equips a commlink, armor and weapons, so each later step reads what earlier ones
 * wrote onto the character. A base name passed in can carry a prerequisite from the name table
 * that forces the race or the first skill. The name table also supplies the suggested names, and
 * the regular skill set supplies the list of possible skills.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Squad_Manager.Actors
{
    /// <summary>
    /// Holds one dataset per instance. All tables derived from the XML are static and are filled by
    /// initialize, which the constructor calls.
    /// </summary>
    public class NpcGenerator
    {
        /// <summary>
        /// Supplies the RNG, rating, focus, context, means and variances that every generation step
        /// reads. It is assigned once, in the constructor.
        /// </summary>
        private NpcGeneratorData dataset;
        /// <summary>
        /// Created lazily by nameHasPrerequisites. It maps a base name to its name-table
        /// prerequisite and stores null for names without one, so repeat lookups skip the table
        /// walk.
        /// </summary>
        private Dictionary<string, KeyValuePair<string, string>?> prereqCache;

        #region Internal static constructs
        /// <summary>
        /// A named attribute preference parsed from an AttributeSet element. In
        /// generateAttributesOnCharacter, Main attributes take the highest rolled values and Dump
        /// attributes the lowest. Set names keep their XML case, so lookups use forms such as
        /// "Magician".
        /// </summary>
        private class AttributeSet
        {
            public string Name;
            public List<Attribute.Type> Main;
            public List<Attribute.Type> Dump;

            public AttributeSet(string name)
            {
                Name = name;
                Main = new List<Attribute.Type>();
                Dump = new List<Attribute.Type>();
            }
        }

        /// <summary>
        /// A named pool of skills parsed from a SkillSet element. Its name is lower-cased on load,
        /// so lookups use forms such as "magician".
        /// </summary>
        private class SkillSet
        {
            public string Name;
            /// <summary>
            /// The key is the lower-cased skill text from the XML. The value is true for frequency
            /// "always", false for "rare", and null when the frequency is missing or other.
            /// generateSkillsFromSkillset turns these into weights 3, 1 and 2.
            /// </summary>
            public Dictionary<string, bool?> Skills;
            /// <summary>
            /// Maps lower-cased skill text to the specialization names kept for the current UI
            /// language. An entry exists only when at least one name survived the language filter.
            /// </summary>
            public Dictionary<string, List<string>> Specializations;

            public SkillSet(string name)
            {
                Name = name;
                Skills = new Dictionary<string, bool?>();
                Specializations = new Dictionary<string, List<string>>();
            }
        }

        /// <summary>
        /// These static tables are filled by initialize. A null in any of AttributeSets, SkillSets,
        /// SkillMap or NameTable makes initialize try to load again.
        /// </summary>
        private static Dictionary<string, AttributeSet> AttributeSets = null;
        private static Dictionary<string, SkillSet> SkillSets = null;
        /// <summary>
        /// Keys are English skill names, lower-cased with spaces removed, covering group skills and
        /// their members. Lookups must strip spaces first.
        /// </summary>
        private static Dictionary<string, Skill> SkillMap = null;
        /// <summary>
        /// Hold the lower-cased English names of melee and ranged skills, with spaces kept. They
        /// are used to reweight skills when melee or ranged is preferred.
        /// </summary>
        private static SortedSet<string> meleeCombatSkills = null;
        private static SortedSet<string> rangedCombatSkills = null;

        /// <summary>
        /// Nested as context, then rating, then name, then an optional (key, value) prerequisite.
        /// Context UNKNOWN holds the "default" table and rating -1 the "default" rating; both
        /// lookups fall back to these. Bystander is stored as 7 and primerunner as 8.
        /// </summary>
        private static Dictionary<NpcGeneratorData.ContextType, Dictionary<int, Dictionary<string, KeyValuePair<string, string>?>>> NameTable = null;

        #endregion Internal static constructs

        /// <summary>
        /// initialize runs before the dataset is stored. It fills the static tables only while one
        /// of them is still null, so later instances reuse the data the first one loaded.
        /// </summary>
        public NpcGenerator(NpcGeneratorData data)
        {
            initialize();
            dataset = data;
        }

        /// <summary>
        /// Builds a stronger NPC. Attribute rolls are scaled by 1.4, skill count and values by 1.3,
        /// and commlink, armor and weapons each sit one rating step above the dataset. Throws
        /// ArgumentException when the dataset has no Leader additional.
        /// </summary>
        public Actors.Character getLeaderFromDataset(string npcName, string baseName = null)
        {
            if (!dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Leader))
            {
                throw new ArgumentException("No leader defined in dataset!");
            }

            // A prerequisite with key "race" fixes the race, and one with key "skill" is passed on
            // as the first skill to generate. The random race is rolled even when a race
            // prerequisite then replaces it.
            var nameAffectors = nameHasPrerequisites(baseName);
            Actors.Character.Race selectedRace = getRandomRace();
            if (nameAffectors != null)
            {
                if (nameAffectors.Value.Key == "race")
                {
                    selectedRace = Actors.Character.stringToRace(nameAffectors.Value.Value);
                }
            }

            Actors.Character chara = new Actors.Character(npcName, selectedRace);
            // No attribute set is passed, so the set comes from the dataset focus. The 1.4 factor
            // multiplies each of the eight rolled values before they are assigned.
            generateAttributesOnCharacter(chara, 1.4f);

            SkillSet skills = null;
            bool preferMeleeOverRanged = false;
            // The skill set fallback order is leader, highlevel, regular. If none of these exists,
            // skills stays null.
            if (SkillSets.ContainsKey("leader"))
            {
                skills = SkillSets["leader"];
            }
            else if (SkillSets.ContainsKey("highlevel"))
            {
                skills = SkillSets["highlevel"];
            }
            else if (SkillSets.ContainsKey("regular"))
            {
                skills = SkillSets["regular"];
            }
            // Contexts ordered at or after Critter in the enum switch to the animal set when it
            // exists and always prefer melee. Otherwise a Melee or Adept focus prefers melee while
            // keeping the chosen set.
            if (dataset.Context >= NpcGeneratorData.ContextType.Critter)
            {
                if (SkillSets.ContainsKey("animal"))
                {
                    skills = SkillSets["animal"];
                }
                preferMeleeOverRanged = true;
            }
            else if (dataset.Focus == NpcGeneratorData.FocusType.Melee || dataset.Focus == NpcGeneratorData.FocusType.Adept)
            {
                preferMeleeOverRanged = true;
            }

            string prereqForSkillGeneration = null;
            if (nameAffectors != null)
            {
                if (nameAffectors.Value.Key == "skill")
                {
                    prereqForSkillGeneration = nameAffectors.Value.Value;
                }
            }
            // Skills must be generated after attributes, because each skill links to the
            // character's attribute. They must come before equipment, because commlink and weapon
            // generation look up skills on the character.
            this.generateSkillsFromSkillset(chara, skills, preferMeleeOverRanged, 1.3f, prereqForSkillGeneration);

            // The +1 modifier also gives the commlink the anti-mark programs, and it gives armor
            // mod points when the rating is not 8.
            generateCommlinkOnCharacter(chara, 1);
            generateArmorOnCharacter(chara, 1);
            generateWeaponsOnCharacter(chara, preferMeleeOverRanged, 1);

            return chara;
        }

        /// <summary>
        /// Builds a magician with the "Magician" attribute set when it exists and unscaled rolls.
        /// Commlink and weapons sit one step below the dataset rating. Throws ArgumentException
        /// when the dataset has no Magician additional.
        /// </summary>
        public Actors.Character getMagicianFromDataset(string npcName, string baseName = null)
        {
            if (!dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Magician))
            {
                throw new ArgumentException("No magician defined in dataset!");
            }

            var nameAffectors = nameHasPrerequisites(baseName);
            Actors.Character.Race selectedRace = getRandomRace();
            if (nameAffectors != null)
            {
                if (nameAffectors.Value.Key == "race")
                {
                    selectedRace = Actors.Character.stringToRace(nameAffectors.Value.Value);
                }
            }

            Actors.Character chara = new Actors.Character(npcName, selectedRace);
            AttributeSet attribs = null;
            if (AttributeSets.ContainsKey("Magician"))
            {
                attribs = AttributeSets["Magician"];
            }
            generateAttributesOnCharacter(chara, 1.0f, attribs);
            // These calls run after attribute generation, so they replace any magical status and
            // Magic value that generateAttributesOnCharacter set from an Adept or Magician focus.
            chara.setMagicalStatus(Actors.Character.Awakened.MAGICIAN);
            chara.setMagic(getRandomAttributeValue());

            SkillSet skills = null;
            // The skill set fallback order is magician, highlevel, regular.
            if (SkillSets.ContainsKey("magician"))
            {
                skills = SkillSets["magician"];
            }
            else if (SkillSets.ContainsKey("highlevel"))
            {
                skills = SkillSets["highlevel"];
            }
            else if (SkillSets.ContainsKey("regular"))
            {
                skills = SkillSets["regular"];
            }

            string prereqForSkillGeneration = null;
            if (nameAffectors != null)
            {
                if (nameAffectors.Value.Key == "skill")
                {
                    prereqForSkillGeneration = nameAffectors.Value.Value;
                }
            }
            // Melee is not preferred here, so melee skills drop to weight 1. Ranged skills keep
            // their base weight unless the focus is Ranged.
            this.generateSkillsFromSkillset(chara, skills, false, 1.0f, prereqForSkillGeneration);

            // The -1 modifier lowers the commlink level and the weapon tiers. Armor uses the plain
            // dataset rating.
            generateCommlinkOnCharacter(chara, -1);
            generateArmorOnCharacter(chara, 0);
            generateWeaponsOnCharacter(chara, false, -1);

            return chara;
        }

        /// <summary>
        /// Builds a technician with the "Hacker" attribute set when it exists and skills scaled by
        /// 1.2. Throws ArgumentException when the dataset has no Technician additional.
        /// </summary>
        public Actors.Character getTechnicianFromDataset(string npcName, string baseName = null)
        {
            if (!dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Technician))
            {
                throw new ArgumentException("No technician defined in dataset!");
            }

            var nameAffectors = nameHasPrerequisites(baseName);
            Actors.Character.Race selectedRace = getRandomRace();
            if (nameAffectors != null)
            {
                if (nameAffectors.Value.Key == "race")
                {
                    selectedRace = Actors.Character.stringToRace(nameAffectors.Value.Value);
                }
            }

            Actors.Character chara = new Actors.Character(npcName, selectedRace);
            AttributeSet attribs = null;
            if (AttributeSets.ContainsKey("Hacker"))
            {
                attribs = AttributeSets["Hacker"];
            }
            generateAttributesOnCharacter(chara, 1.0f, attribs);
            // Forces MUNDANE even if an Adept or Magician focus made generateAttributesOnCharacter
            // awaken the character.
            chara.setMagicalStatus(Actors.Character.Awakened.MUNDANE);

            SkillSet skills = null;
            // The skill set fallback order is technician, highlevel, regular.
            if (SkillSets.ContainsKey("technician"))
            {
                skills = SkillSets["technician"];
            }
            else if (SkillSets.ContainsKey("highlevel"))
            {
                skills = SkillSets["highlevel"];
            }
            else if (SkillSets.ContainsKey("regular"))
            {
                skills = SkillSets["regular"];
            }

            string prereqForSkillGeneration = null;
            if (nameAffectors != null)
            {
                if (nameAffectors.Value.Key == "skill")
                {
                    prereqForSkillGeneration = nameAffectors.Value.Value;
                }
            }
            this.generateSkillsFromSkillset(chara, skills, false, 1.2f, prereqForSkillGeneration);

            // The +2 commlink modifier makes useAntimark true at any rating. Encrypt and Scan are
            // therefore added, and Analyze and Encrypt start active.
            generateCommlinkOnCharacter(chara, 2);
            generateArmorOnCharacter(chara, 0);
            generateWeaponsOnCharacter(chara, false, 0);

            return chara;
        }

        /// <summary>
        /// Builds a driver with the "Rigger" attribute set when it exists and skills scaled by 1.2.
        /// Commlink and armor sit one step above the dataset rating and weapons one below. Throws
        /// ArgumentException when the dataset has no Driver additional.
        /// </summary>
        public Actors.Character getDriverFromDataset(string npcName, string baseName = null)
        {
            if (!dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Driver))
            {
                throw new ArgumentException("No driver defined in dataset!");
            }

            var nameAffectors = nameHasPrerequisites(baseName);
            Actors.Character.Race selectedRace = getRandomRace();
            if (nameAffectors != null)
            {
                if (nameAffectors.Value.Key == "race")
                {
                    selectedRace = Actors.Character.stringToRace(nameAffectors.Value.Value);
                }
            }

            Actors.Character chara = new Actors.Character(npcName, selectedRace);
            AttributeSet attribs = null;
            if (AttributeSets.ContainsKey("Rigger"))
            {
                attribs = AttributeSets["Rigger"];
            }
            generateAttributesOnCharacter(chara, 1.0f, attribs);
            chara.setMagicalStatus(Actors.Character.Awakened.MUNDANE);

            SkillSet skills = null;
            // The skill set fallback order is driver, highlevel, regular.
            if (SkillSets.ContainsKey("driver"))
            {
                skills = SkillSets["driver"];
            }
            else if (SkillSets.ContainsKey("highlevel"))
            {
                skills = SkillSets["highlevel"];
            }
            else if (SkillSets.ContainsKey("regular"))
            {
                skills = SkillSets["regular"];
            }

            string prereqForSkillGeneration = null;
            if (nameAffectors != null)
            {
                if (nameAffectors.Value.Key == "skill")
                {
                    prereqForSkillGeneration = nameAffectors.Value.Value;
                }
            }
            this.generateSkillsFromSkillset(chara, skills, false, 1.2f, prereqForSkillGeneration);

            generateCommlinkOnCharacter(chara, 1);
            generateArmorOnCharacter(chara, 1);
            generateWeaponsOnCharacter(chara, false, -1);

            return chara;
        }

        /// <summary>
        /// Builds an ordinary NPC and requires no additional. The attribute set comes from the
        /// focus, the skill set from getRegularSkillSet, and every factor and modifier stays at its
        /// neutral value.
        /// </summary>
        public Actors.Character getNpcFromDataset(string npcName, string baseName = null)
        {
            var nameAffectors = nameHasPrerequisites(baseName);
            Actors.Character.Race selectedRace = getRandomRace();
            if (nameAffectors != null)
            {
                if (nameAffectors.Value.Key == "race")
                {
                    selectedRace = Actors.Character.stringToRace(nameAffectors.Value.Value);
                }
            }

            Actors.Character chara = new Actors.Character(npcName, selectedRace);
            generateAttributesOnCharacter(chara);

            SkillSet skills = null;
            bool preferMeleeOverRanged = false;
            // getRegularSkillSet may set preferMeleeOverRanged for an Adept or Melee focus and for
            // animal contexts. The same flag then drives both the skill weights and the weapon
            // choice.
            skills = getRegularSkillSet(ref preferMeleeOverRanged);

            string prereqForSkillGeneration = null;
            if (nameAffectors != null)
            {
                if (nameAffectors.Value.Key == "skill")
                {
                    prereqForSkillGeneration = nameAffectors.Value.Value;
                }
            }
            this.generateSkillsFromSkillset(chara, skills, preferMeleeOverRanged, 1f, prereqForSkillGeneration);

            generateCommlinkOnCharacter(chara, 0);
            generateArmorOnCharacter(chara, 0);
            generateWeaponsOnCharacter(chara, preferMeleeOverRanged);

            return chara;
        }

        /// <summary>
        /// Overload for callers that do not need the melee preference; the flag is computed and
        /// then discarded.
        /// </summary>
        private SkillSet getRegularSkillSet()
        {
            bool meleeOverride = false;
            return getRegularSkillSet(ref meleeOverride);
        }

        /// <summary>
        /// Picks a skill set in three passes, each overriding the last when its set exists: rating,
        /// then focus, then context. Example: Rating 2, Focus Hacker and Context Magic start at
        /// regular, switch to technician and end on magician. The ref flag is set to true for
        /// Adept, Melee and animal contexts but is never reset to false.
        /// </summary>
        private SkillSet getRegularSkillSet(ref bool preferMeleeOverRanged)
        {
            SkillSet skills = null;
            if (SkillSets.ContainsKey("regular"))
            {
                skills = SkillSets["regular"];
            }
            // Only the first rating branch whose whole condition holds runs. A Rating 8 dataset
            // without a primerunner set fails that test, falls through to the >= 5 test, and lands
            // on highlevel if that set exists.
            if (dataset.Rating == 8 && SkillSets.ContainsKey("primerunner"))
            {
                skills = SkillSets["primerunner"];
            }
            else if (dataset.Rating == 7 && SkillSets.ContainsKey("civilian"))
            {
                skills = SkillSets["civilian"];
            }
            else if (dataset.Rating <= 1 && SkillSets.ContainsKey("lowlevel"))
            {
                skills = SkillSets["lowlevel"];
            }
            else if (dataset.Rating >= 5 && SkillSets.ContainsKey("highlevel"))
            {
                skills = SkillSets["highlevel"];
            }

            // A Ranged focus, or any focus not listed, keeps the rating-based choice.
            switch (dataset.Focus)
            {
                case NpcGeneratorData.FocusType.Hacker:
                    {
                        if (SkillSets.ContainsKey("technician"))
                        {
                            skills = SkillSets["technician"];
                        }
                    }
                    break;
                case NpcGeneratorData.FocusType.Rigger:
                    {
                        if (SkillSets.ContainsKey("driver"))
                        {
                            skills = SkillSets["driver"];
                        }
                    }
                    break;
                case NpcGeneratorData.FocusType.Magician:
                    {
                        if (SkillSets.ContainsKey("magician"))
                        {
                            skills = SkillSets["magician"];
                        }
                    }
                    break;
                case NpcGeneratorData.FocusType.Adept:
                    {
                        if (SkillSets.ContainsKey("highlevel"))
                        {
                            skills = SkillSets["highlevel"];
                        }
                        preferMeleeOverRanged = true;
                    }
                    break;
                case NpcGeneratorData.FocusType.Melee:
                    {
                        preferMeleeOverRanged = true;
                    }
                    break;
            }
            // Context is applied last, so it overrides both rating and focus. The animal contexts
            // prefer melee even when no animal set exists.
            switch (dataset.Context)
            {
                case NpcGeneratorData.ContextType.Matrix:
                    {
                        if (SkillSets.ContainsKey("technician"))
                        {
                            skills = SkillSets["technician"];
                        }
                    }
                    break;
                case NpcGeneratorData.ContextType.Magic:
                    {
                        if (SkillSets.ContainsKey("magician"))
                        {
                            skills = SkillSets["magician"];
                        }
                    }
                    break;
                case NpcGeneratorData.ContextType.Critter:
                case NpcGeneratorData.ContextType.Mischief:
                case NpcGeneratorData.ContextType.Swarm:
                    {
                        if (SkillSets.ContainsKey("animal"))
                        {
                            skills = SkillSets["animal"];
                        }
                        preferMeleeOverRanged = true;
                    }
                    break;
            }
            return skills;
        }

        /// <summary>
        /// Maps one draw to a race by cumulative thresholds. Values below 67 give NORM, 67 to 82
        /// give ORK, 83 and 84 give DWARF, 85 to 97 give ELF, and 98 upward give TROLL.
        /// </summary>
        private Actors.Character.Race getRandomRace()
        {
            int chance = dataset.RNG.UniformInt(0, 100);
            if (chance < 67)
            {
                return Actors.Character.Race.NORM;
            }
            else if (chance < 83)
            {
                return Actors.Character.Race.ORK;
            }
            else if (chance < 85)
            {
                return Actors.Character.Race.DWARF;
            }
            else if (chance < 98)
            {
                return Actors.Character.Race.ELF;
            }
            return Actors.Character.Race.TROLL;
        }

        /// <summary>
        /// Rolls eight values, sorts them, and hands them out so Main attributes take from the high
        /// end, Dump attributes from the low end and the rest from the middle, removing each value
        /// once used. It then sums Reaction and Intuition into an INI attribute, sets Edge from the
        /// rating, and awakens characters with a Magician or Adept focus.
        /// </summary>
        private void generateAttributesOnCharacter(Actors.Character c, float factor = 1.0f, AttributeSet set = null)
        {
            // A set passed in wins; otherwise the focus picks the same-named attribute set. A
            // missing set, or a focus not listed, leaves every attribute drawing from the whole
            // pool, because both counts are then 0.
            if (set == null)
            {
                switch (dataset.Focus)
                {
                    case NpcGeneratorData.FocusType.Melee:
                        {
                            if (AttributeSets.ContainsKey("Melee"))
                            {
                                set = AttributeSets["Melee"];
                            }
                        }
                        break;
                    case NpcGeneratorData.FocusType.Ranged:
                        {
                            if (AttributeSets.ContainsKey("Ranged"))
                            {
                                set = AttributeSets["Ranged"];
                            }
                        }
                        break;
                    case NpcGeneratorData.FocusType.Hacker:
                        {
                            if (AttributeSets.ContainsKey("Hacker"))
                            {
                                set = AttributeSets["Hacker"];
                            }
                        }
                        break;
                    case NpcGeneratorData.FocusType.Rigger:
                        {
                            if (AttributeSets.ContainsKey("Rigger"))
                            {
                                set = AttributeSets["Rigger"];
                            }
                        }
                        break;
                    case NpcGeneratorData.FocusType.Magician:
                        {
                            if (AttributeSets.ContainsKey("Magician"))
                            {
                                set = AttributeSets["Magician"];
                            }
                        }
                        break;
                    case NpcGeneratorData.FocusType.Adept:
                        {
                            if (AttributeSets.ContainsKey("Adept"))
                            {
                                set = AttributeSets["Adept"];
                            }
                        }
                        break;
                }
            }

            List<Attribute.Type> mainAttributes, dumpAttributes;
            if (set != null)
            {
                mainAttributes = set.Main;
                dumpAttributes = set.Dump;
            }
            else
            {
                mainAttributes = new List<Attribute.Type>();
                dumpAttributes = new List<Attribute.Type>();
            }
            int mainAttribCount = mainAttributes.Count;
            int dumpAttribCount = dumpAttributes.Count;

            // factor scales each roll before truncation to int; for example, a roll of 4 at factor
            // 1.4 gives 5.
            List<int> attributeValues = new List<int>(8);
            for (int i = 0; i < 8; ++i)
            {
                attributeValues.Add((int)(getRandomAttributeValue() * factor));
            }
            // Ascending order is what makes the index ranges below stand for low, middle and high
            // values.
            attributeValues.Sort();

            Attribute mixed = new Attribute(0, 0, 0, Attribute.Type.INI);

            int min, max, selection;
            Attribute currAttrib;
            // Visits attribute types from resetIterator up to, but not including, EDG. Edge is set
            // separately below from the rating.
            for (Attribute.Type at = Attribute.resetIterator();
                at != Attribute.Type.EDG;
                at = Attribute.nextIterator())
            {
                // Trace with 2 Main, 1 Dump and 8 values. The first Main attribute draws with min
                // 6 and max 8, the top of the list. One value is removed and one Main slot is
                // used, so the next Main draws with min 6 and max 7, again the top. The Dump
                // attribute draws with min 0 and max 1, the lowest value.
                if (mainAttributes.Contains(at))
                {
                    min = attributeValues.Count - mainAttribCount;
                    max = attributeValues.Count;
                    --mainAttribCount;
                }
                else if (dumpAttributes.Contains(at))
                {
                    min = 0;
                    max = dumpAttribCount;
                    --dumpAttribCount;
                }
                else
                {
                    // The counts still hold the Main and Dump slots not yet filled. This keeps
                    // middle attributes out of the values reserved for Main or Dump attributes
                    // still to come.
                    min = dumpAttribCount;
                    max = attributeValues.Count - mainAttribCount;
                }
                selection = dataset.RNG.UniformInt(min, max);
                // getAttribute shifts the value by the race maximum before it is stored, so the
                // sorted pool holds unshifted base values.
                currAttrib = getAttribute(at, c.charRace, attributeValues[selection]);
                attributeValues.RemoveAt(selection);
                c.setAttribute(currAttrib);

                // Reaction nad Intiative needs special treatment for later
                if (at == Attribute.Type.REA || at == Attribute.Type.INT)
                {
                    mixed.NaturalMax += currAttrib.NaturalMax;
                    mixed.NaturalValue += currAttrib.NaturalValue;
                    mixed.Value += currAttrib.Value;
                }
            }
            // Set once after the loop, so it carries the summed maxima and values of both REA and
            // INT under the INI type it was created with.
            c.setAttribute(mixed);

            // Edge comes from the rating, not from a roll. Rating 7 gives 1, Rating 8 gives 5, and
            // any other rating is raised to at least the race Edge maximum minus 5; if that
            // maximum were 7, ratings 0 and 1 would become 2.
            int edge = dataset.Rating;
            if (edge == 7)
            {
                edge = 1;
            }
            else if (edge == 8)
            {
                edge = 5;
            }
            else if (edge < Actors.Character.getRaceMaximum(c.charRace, Attribute.Type.EDG) - 5)
            {
                edge = Actors.Character.getRaceMaximum(c.charRace, Attribute.Type.EDG) - 5;
            }
            c.setEdge(edge);

            // Magic is rolled like the other attributes and scaled by the same factor. The
            // magician builder later replaces both status and Magic, and the technician and driver
            // builders replace the status.
            if (dataset.Focus == NpcGeneratorData.FocusType.Magician)
            {
                c.setMagicalStatus(Actors.Character.Awakened.MAGICIAN);
                c.setMagic((int)(getRandomAttributeValue() * factor));
            }
            else if (dataset.Focus == NpcGeneratorData.FocusType.Adept)
            {
                c.setMagicalStatus(Actors.Character.Awakened.ADEPT);
                c.setMagic((int)(getRandomAttributeValue() * factor));
            }
        }

        /// <summary>
        /// Rolls a normal deviate, scales it by AttributeVariance, shifts it by AttributeMean, and
        /// adds 0.5 so the int cast rounds positive sums. For example, deviate 0.6, variance 2 and
        /// mean 3 give 4.7, hence 4. A result of 0 or below becomes 1.
        /// </summary>
        private int getRandomAttributeValue()
        {
            int raw = (int)(dataset.RNG.NormalDeviate() * dataset.AttributeVariance + dataset.AttributeMean + 0.5);
            if (raw <= 0)
            {
                raw = 1;
            }
            return raw;
        }

        /// <summary>
        /// Turns a rolled base into an Attribute for the race. It shifts the value by the race
        /// maximum minus 6, keeps it at least 1, caps the natural value at the race maximum, and
        /// caps the augmented maximum at 1.5 times that. With race maximum 8 and roll 8: value 10,
        /// natural 8, maximum 10, under the cap of 12.
        /// </summary>
        private Attribute getAttribute(Attribute.Type type, Actors.Character.Race race, int value, int augmentation = 0)
        {
            int max = Actors.Character.getRaceMaximum(race, type);
            value += (max - 6);       // Redefine the base to be 6/6/9
            if (value < 1)
            {
                value = 1;
            }

            int natural = value;
            if (natural > max)
            {
                natural = max;
            }

            int maximum = value + augmentation;
            if (maximum > (int)(max * 1.5f))
            {
                maximum = (int)(max * 1.5f);
            }

            Attribute attribute = new Attribute(Actors.Character.getRaceMaximum(race, type), natural, maximum, type);

            return attribute;
        }

        /// <summary>
        /// Builds a weighted pool in which each skill appears once per weight point, then draws
        /// SkillCount times factor skills without repetition; a group counts as all its members. A
        /// name prerequisite comes first, then the dataset's must-have skills in order, then random
        /// picks. Results collect in a SortedSet ordered by SkillComparer and are added to the
        /// character at the end.
        /// </summary>
        private void generateSkillsFromSkillset(Actors.Character c, SkillSet skills, bool preferMeleeOverRanged, float factor = 1.0f, string prerequisite = null)
        {
            // Build a list of all skills for which to consider for the character and modify the inter distribution of said skills
            List<Skill> possibleSkills = new List<Skill>(skills.Skills.Count * 2);
            int skillClassification;
            // Skill set keys are matched against SkillMap with spaces removed. Skills unknown to
            // SkillMap, or from a rulebook that is not active, stay out of the pool.
            foreach (string skillName in skills.Skills.Keys)
            {
                if (SkillMap.ContainsKey(skillName.Replace(" ", "")))
                {
                    Skill skill = SkillMap[skillName.Replace(" ", "")];
                    if (Squad_Manager.UI.Options.isRulebookActive(skill.Source))
                    {
                        // Base weight is 3 for frequency "always", 2 for no frequency and 1 for
                        // "rare".
                        skillClassification = 1;
                        if (skills.Skills[skillName] != null)
                        {
                            if (skills.Skills[skillName].Value)
                            {
                                skillClassification = 3;
                            }
                        }
                        else
                        {
                            skillClassification = 2;
                        }
                        // Combat weights then depend on preference. With melee preferred, a melee
                        // skill doubles and ranged skills drop to 1. Without it, melee skills drop
                        // to 1 and ranged skills double only for a Ranged focus. Example: an
                        // "always" melee skill with melee preferred ends at 6 copies.
                        if (meleeCombatSkills.Contains(skillName))
                        {
                            if (preferMeleeOverRanged)
                            {
                                skillClassification *= 2;
                            }
                            else
                            {
                                skillClassification = 1;
                            }
                        }
                        else if (rangedCombatSkills.Contains(skillName))
                        {
                            if (preferMeleeOverRanged)
                            {
                                skillClassification = 1;
                            }
                            else if (dataset.Focus == NpcGeneratorData.FocusType.Ranged)
                            {
                                skillClassification *= 2;
                            }
                        }

                        for (int i = 0; i < skillClassification; ++i)
                        {
                            possibleSkills.Add(skill);
                        }
                    }
                }
            }

            // Establish the must-have-skills
            List<Skill> mandatorySkills = new List<Skill>();
            // Must-have skills are consumed front to back, one per draw, after the name
            // prerequisite.
            mandatorySkills.AddRange(dataset.MustHaveSkills);

            // Generate skills
            SortedSet<Skill> generatedSkills = new SortedSet<Skill>(new Skill.SkillComparer());
            int selection;
            Skill selected, subSkill;
            int skillValue;
            bool canSpecialize = false;
            string curSkillLocale;
            List<string> possibleSpecializations;
            // The bound is a float product. For example, SkillCount 5 at factor 1.3 lets i run
            // from 0 to 6, seven passes, before group jumps shorten the loop.
            for (int i = 0; i < dataset.SkillCount * factor; ++i)
            {
                // A pool entry is drawn on every pass, even when the prerequisite or a must-have
                // skill then replaces it.
                selection = dataset.RNG.UniformInt(0, possibleSkills.Count);
                selected = possibleSkills[selection];

                // Replace selection with priority skill if necessary
                if (prerequisite != null && SkillMap.ContainsKey(prerequisite))
                {
                    // The prerequisite must be a SkillMap key, that is, lower-case English with no
                    // spaces. It is cleared after use, so it applies to one pass only; an unknown
                    // name is ignored and the random draw stands.
                    selected = SkillMap[prerequisite];
                    prerequisite = null;
                }
                else
                {
                    if (mandatorySkills.Count > 0)
                    {
                        selected = mandatorySkills[0];
                        mandatorySkills.RemoveAt(0);
                    }
                }

                // Removes every copy of the chosen skill, any group with a member of that name,
                // and any member of a chosen group, so nothing overlapping can be picked again.
                possibleSkills.RemoveAll((Skill cmp) => 
                {
                    if (cmp.Name == selected.Name) { return true; }
                    if (cmp.isGroup())
                    {
                        foreach (Skill skill in cmp.Group)
                        {
                            if (skill.Name == selected.Name) { return true; }
                        }
                    }
                    else if (selected.isGroup())
                    {
                        foreach (Skill skill in selected.Group)
                        {
                            if (skill.Name == cmp.Name) { return true; }
                        }
                    }
                    return false;
                });

                // The value is scaled by factor and then capped at 6. canSpecialize is decided on
                // the unscaled roll.
                skillValue = (int)(getRandomSkillValue(out canSpecialize) * factor);
                if (skillValue > 6)
                {
                    skillValue = 6;
                }
                // The attribute object comes from the character, so attributes must already be set
                // at this point.
                Skill genSkill = new Skill(selected.Name, c.getAttribute(selected.getLinkedAttribute().t), skillValue);

                if (selected.isGroup())
                {
                    foreach (Skill skill in selected.Group)
                    {
                        subSkill = new Skill(skill.Name, c.getAttribute(skill.getLinkedAttribute().t), skillValue);
                        genSkill.addSkillToGroup(subSkill);
                    }
                    // A group uses one pass per member: with 3 members, i jumps by 2 here plus the
                    // loop's own increment.
                    i += selected.Group.Count - 1;      // Since we generate multiple skills save all the skills we generated!
                }
                else if (canSpecialize)
                {
                    // Specializations are looked up by the English skill name, lower-cased with
                    // spaces removed, and one is picked at random from that skill's list.
                    curSkillLocale = Skill.translateLocalSkillToEnglish(genSkill.Name).ToLower().Replace(" ", "");
                    if (skills.Specializations.ContainsKey(curSkillLocale))
                    {
                        possibleSpecializations = skills.Specializations[curSkillLocale];
                        genSkill.Specialization = possibleSpecializations[dataset.RNG.UniformInt(0, possibleSpecializations.Count)];
                    }
                }

                generatedSkills.Add(genSkill);

                // Stops early once every pool entry has been removed.
                if (possibleSkills.Count == 0)
                {
                    break;
                }
            }

            // Add generated	Skills to the character					
            foreach (Skill skill in generatedSkills)
            {
                c.addSkill(skill);
            }
        }

        /// <summary>
        /// Rolls like getRandomAttributeValue but with the skill mean and variance, then decides
        /// specialization on that raw value: always above 4, and with even odds at exactly 4.
        /// Values above 6 drop in steps of 2, so 7 becomes 5 and 9 becomes 5, while the
        /// specialization decision stays.
        /// </summary>
        private int getRandomSkillValue(out bool specialize)
        {
            specialize = false;
            int raw = (int)(dataset.RNG.NormalDeviate() * dataset.SkillVariance + dataset.SkillMean + 0.5);
            if (raw <= 0)
            {
                raw = 1;
            }
            if (raw > 4 || (raw >= 4 && dataset.RNG.UniformDeviate(0, 1) < 0.5))
            {
                specialize = true;
            }
            while (raw > 6)
            {
                raw -= 2;
            }
            return raw;
        }

        /// <summary>
        /// Builds a commlink whose level is the highest of the character's LOG value and its
        /// Computer and Hacking ranks, plus ratingModifier. It installs a basic program set,
        /// anti-mark programs for stronger or matrix-related NPCs, and a hacking suite for Matrix,
        /// Hacker or Hacking users. It then activates random programs until 80 percent of
        /// ProcessorLimit is loaded.
        /// </summary>
        private void generateCommlinkOnCharacter(Actors.Character c, int ratingModifier = 0)
        {
            bool hasHacking = !(c.searchSkill(Skill.translateEnglishSkillToLocale("Hacking")) == null);
            bool hasComputer = !(c.searchSkill(Skill.translateEnglishSkillToLocale("Computer")) == null);

            Equipment.Commlink com = new Equipment.Commlink();
            // LOG is read with the flag true. The Computer and Hacking ranks can only raise this
            // base before ratingModifier is added.
            int lvl = c.getAttributeValue(Attribute.Type.LOG, true);
            if (hasComputer)
            {
                lvl = Math.Max(lvl, c.searchSkill(Skill.translateEnglishSkillToLocale("Computer")).Rank);
            }
            if (hasHacking)
            {
                lvl = Math.Max(lvl, c.searchSkill(Skill.translateEnglishSkillToLocale("Hacking")).Rank);
            }
            lvl += ratingModifier;

            com.generateValues(lvl);

            int sys = (int)com.System;
            // Program ratings are drawn between min and sys after the increment. For example,
            // System 4 gives min 2 and upper bound 5, and System 2 gives min 1 and bound 3.
            int min = (sys >= 3 ? sys - 2 : 1);
            ++sys;  // Increase by one to make use of optimum setting, can be lowered later on

            // Always generate a basic set of programs (do not activate because of RAM limiations)
            Equipment.MatrixProgram program = new Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Common, 
                Equipment.MatrixProgram.translateEnglishProgramToLocale("Analyze"), dataset.RNG.UniformInt(min, sys));
            com.addProgram(program);
            com.addProgram(new Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Common, 
                Equipment.MatrixProgram.translateEnglishProgramToLocale("Command"), dataset.RNG.UniformInt(min, sys)));
            com.addProgram(new Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Common, 
                Equipment.MatrixProgram.translateEnglishProgramToLocale("Edit"), dataset.RNG.UniformInt(min, sys)));
            com.addProgram(new Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Common, 
                Equipment.MatrixProgram.translateEnglishProgramToLocale("Browse"), dataset.RNG.UniformInt(min, sys)));

            // Generate anti-marks
            bool useAntimark = (ratingModifier > 0);
            // Anti-mark programs come with any positive modifier. For ratings other than 7 they
            // also come when the rating is above 4, the context is Matrix, or the focus is Hacker.
            if (dataset.Rating != 7)
            {
                if (dataset.Rating > 4 || dataset.Context == NpcGeneratorData.ContextType.Matrix || dataset.Focus == NpcGeneratorData.FocusType.Hacker)
                {
                    useAntimark = true;
                }
            }

            if (useAntimark)
            {
                Equipment.MatrixProgram antimark = new Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Common,
                    Equipment.MatrixProgram.translateEnglishProgramToLocale("Encrypt"), dataset.RNG.UniformInt(min, sys));
                com.addProgram(antimark);
                com.addProgram(new Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Common,
                    Equipment.MatrixProgram.translateEnglishProgramToLocale("Scan"), dataset.RNG.UniformInt(min, sys)));
                // Purge is added only when the rulebook checked through Options is active.
                if (Squad_Manager.UI.Options.isRulebookActive(Squad_Manager.UI.Options.Rulebook.Unwired))
                {
                    com.addProgram(new Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Common,
                        Squad_Manager.Equipment.MatrixProgram.translateEnglishProgramToLocale("Purge"), dataset.RNG.UniformInt(min, sys)));
                }

                // Analyze and Encrypt start active; every other program waits for the random
                // activation below.
                program.IsActive = true;
                antimark.IsActive = true;
            }

            // Generate hacking suite
            if (dataset.Context == NpcGeneratorData.ContextType.Matrix || dataset.Focus == NpcGeneratorData.FocusType.Hacker || hasHacking)
            {
                // The hacking suite is added for a Matrix context, a Hacker focus or any Hacking
                // skill. Attack and Armor additionally need Cybercombat.
                if (c.searchSkill(Skill.translateEnglishSkillToLocale("Cybercombat")) != null)
                {
                    com.addProgram(new Squad_Manager.Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Hacking,
                        Equipment.MatrixProgram.translateEnglishProgramToLocale("Attack"), dataset.RNG.UniformInt(min, sys)));
                    com.addProgram(new Squad_Manager.Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Hacking,
                        Equipment.MatrixProgram.translateEnglishProgramToLocale("Armor"), dataset.RNG.UniformInt(min, sys)));
                }

                // Security opponents are more likely to get Track instead of blackout (does not matter statistically due to Biofeedback)
                // as the Track has a more diverse use case.
                double hotSimChance = 0.15;
                // A Security context gets Track and keeps a 0.15 hot-sim chance; every other
                // context gets Blackout and a 0.7 chance.
                if (dataset.Context == NpcGeneratorData.ContextType.Security)
                {
                    com.addProgram(new Squad_Manager.Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Hacking,
                        Equipment.MatrixProgram.translateEnglishProgramToLocale("Track"), dataset.RNG.UniformInt(min, sys)));
                }
                else
                {
                    com.addProgram(new Squad_Manager.Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Hacking,
                        Equipment.MatrixProgram.translateEnglishProgramToLocale("Blackout"), dataset.RNG.UniformInt(min, sys)));
                    hotSimChance = 0.7;
                }

                if (dataset.RNG.UniformDeviate(0, 1) < hotSimChance)
                {
                    com.HotSimCapable = true;
                }

                com.addProgram(new Squad_Manager.Equipment.MatrixProgram(Equipment.MatrixProgram.ProgramType.Hacking,
                        Equipment.MatrixProgram.translateEnglishProgramToLocale("Exploit"), dataset.RNG.UniformInt(min, sys)));
                com.addProgram(new Squad_Manager.Equipment.MatrixProgram(Squad_Manager.Equipment.MatrixProgram.ProgramType.Hacking,
                        Squad_Manager.Equipment.MatrixProgram.translateEnglishProgramToLocale("Stealth"), dataset.RNG.UniformInt(min, sys)));
                com.addProgram(new Equipment.MatrixProgram(Squad_Manager.Equipment.MatrixProgram.ProgramType.Hacking,
                        Squad_Manager.Equipment.MatrixProgram.translateEnglishProgramToLocale("Decrypt"), dataset.RNG.UniformInt(min, sys)));
                com.addProgram(new Equipment.MatrixProgram(Squad_Manager.Equipment.MatrixProgram.ProgramType.Hacking,
                        Squad_Manager.Equipment.MatrixProgram.translateEnglishProgramToLocale("Spoof"), dataset.RNG.UniformInt(min, sys)));
            }

            // Activate random programs, utilize 80% of the avaliable memory
            int maxRamUsage = (int)(com.ProcessorLimit * 0.80f);
            // The target is 80 percent of ProcessorLimit, truncated, so 5 gives 4 loaded programs.
            // Each pass activates a randomly chosen program index, and picks that are already
            // active simply repeat until enough distinct programs are loaded.
            int compi = com.getNbOfPrograms();
            while (com.getNbOfLoadedPrograms() < maxRamUsage)
            {
                Equipment.MatrixProgram activee = com.findProgram(dataset.RNG.UniformInt(0, compi));
                activee.IsActive = true;
            }

            c.addCommlink(com);
        }

        /// <summary>
        /// Chooses armor by effective rating, Rating plus ratingModifier, with Rating 7 placed in
        /// the lowest tier. At or below 0 there is a 20 percent chance of a leather jacket, else
        /// nothing. Up to 2 gives a vest. Up to 4, or any higher rating with BOD under 4, gives a
        /// coin flip between coat and jacket. Above that comes the top tier.
        /// </summary>
        private void generateArmorOnCharacter(Actors.Character c, int ratingModifier = 0)
        {
            Equipment.Armor armor = null;
            if (dataset.Rating + ratingModifier <= 0 || dataset.Rating == 7)
            {
                // Only a very few people in that case, with some bad luck they get a leather jacket
                if (dataset.RNG.UniformDeviate(0, 1) < 0.2)
                {
                    armor = new Equipment.Armor(Squad_Manager.UI.Messages.Equip_LeatherJacket, 2, 2);
                }
            }
            else if (dataset.Rating + ratingModifier <= 2)
            {
                // Low Rank represents enforcers etc. and the like, they just have a vest
                armor = new Equipment.Armor(Squad_Manager.UI.Messages.Equip_ArmorVest, 6, 4);
            }
            else if (dataset.Rating + ratingModifier <= 4 || c.getAttributeValue(Attribute.Type.BOD) < 4)
            {
                // Average Rank represents mohawks and regular gang members
                if (dataset.RNG.UniformDeviate(0, 1) < 0.5)
                {
                    armor = new Equipment.Armor(Squad_Manager.UI.Messages.Equip_LinedCoat, 6, 4);
                }
                else
                {
                    armor = new Equipment.Armor(Squad_Manager.UI.Messages.Equip_ArmorJacket, 8, 6);
                }
            }
            else
            {
                // High Rank represents directors, boss's and elite forces                
                double chance = dataset.RNG.UniformDeviate(0, 1);
                // Outside Rating 8 the chance is forced to 0, so high effective ratings always get
                // full body armor. Rating 8 draws 20 percent full body armor, 50 percent coat and
                // 30 percent jacket.
                if (dataset.Rating != 8)
                {
                    chance = 0;
                }
                if (chance < 0.2)
                {
                    armor = new Equipment.Armor(Squad_Manager.UI.Messages.Equip_FullBodyArmor, 10, 8);
                }
                else if (chance < 0.7)
                {
                    armor = new Equipment.Armor(Squad_Manager.UI.Messages.Equip_LinedCoat, 6, 4);
                }
                else
                {
                    armor = new Equipment.Armor(Squad_Manager.UI.Messages.Equip_ArmorJacket, 8, 6);
                }
            }

            // Distribut some mod points
            if (armor != null)
            {
                // Rating 8 fills its free mod points. Each pass sets one randomly chosen
                // protection to the smaller of 6 and the current free points, repeating while
                // freeModPoints reports points left.
                if (dataset.Rating == 8)
                {
                    while (armor.freeModPoints() > 0)
                    {
                        // The draw picks one of the five cases, 0 to 4; a value matching no case
                        // changes nothing and the loop draws again.
                        int selection = dataset.RNG.UniformInt(0, 5);
                        switch (selection)
                        {
                            case 0: { armor.ChemicalProtection = Math.Min(6, armor.freeModPoints()); } break;
                            case 1: { armor.FireResistance = Math.Min(6, armor.freeModPoints()); } break;
                            case 2: { armor.Insulation = Math.Min(6, armor.freeModPoints()); } break;
                            case 3: { armor.Nonconductivity = Math.Min(6, armor.freeModPoints()); } break;
                            case 4: { armor.ThermalDamping = Math.Min(6, armor.freeModPoints()); } break;
                        }
                    }
                }
                else if (ratingModifier > 0)
                {
                    // Other positive modifiers put half the free points, at most 6, into one
                    // random protection. With fewer than 2 free points nothing is added.
                    int pts = Math.Min(6, armor.freeModPoints() / 2);
                    if (pts > 0)
                    {
                        switch (dataset.RNG.UniformInt(0, 5))
                        {
                            case 0: { armor.ChemicalProtection = pts; } break;
                            case 1: { armor.FireResistance = pts; } break;
                            case 2: { armor.Insulation = pts; } break;
                            case 3: { armor.Nonconductivity = pts; } break;
                            case 4: { armor.ThermalDamping = pts; } break;
                        }
                    }
                }

                armor.IsActive = true;
                c.addArmor(armor);
            }
        }

        /// <summary>
        /// Equips weapons that match the character's weapon skills. Outside Rating 7, one random
        /// draw, chance, is compared with tier thresholds derived from the effective rating, so the
        /// same draw sets the tier of every weapon type. Rating 7 gets only a hold-out pistol, and
        /// only with Pistols. Each gun gets an ammunition stack that is also added to the
        /// character.
        /// </summary>
        private void generateWeaponsOnCharacter(Actors.Character c, bool preferMeleeOverRanged, int ratingModifier = 0)
        {
            // Make a few checks for quick reference
            bool hasBlade = !(c.searchSkill(Skill.translateEnglishSkillToLocale("Blades")) == null);
            bool hasClub = !(c.searchSkill(Skill.translateEnglishSkillToLocale("Clubs")) == null);
            bool hasPistol = !(c.searchSkill(Skill.translateEnglishSkillToLocale("Pistols")) == null);
            bool hasAutomatic = !(c.searchSkill(Skill.translateEnglishSkillToLocale("Automatics")) == null);
            bool hasRifle = !(c.searchSkill(Skill.translateEnglishSkillToLocale("Longarms")) == null);
            bool hasHeavyWeapon = !(c.searchSkill(Skill.translateEnglishSkillToLocale("Heavy Weapons")) == null);

            // The effective rating drives the tiers, clubs and ammo. The Rating 7 test below uses
            // the unmodified rating.
            int rat = dataset.Rating + ratingModifier;
            if (dataset.Rating != 7)
            {
                double chance = dataset.RNG.UniformDeviate(0, 1);
                double chance1;
                double chance2;
                double chance3;
                double chance4;
                double chance5;
                double chance6;
                double chance7;
                double threshold;
                int ammoFactor = 1;

                // chance1, called p here, is the effective rating divided by 6 and kept at 0 or
                // above. Above 6 it is pinned at 0.8, and threshold 1 is added to chance4 and
                // chance6.
                chance1 = rat / 6.0;
                if (chance1 < 0.0)
                {
                    chance1 = 0.0;
                }
                threshold = 0;
                if (rat > 6)
                {
                    chance1 = 0.8;
                    threshold = 1;
                }

                // The thresholds are chance3 = p*p, chance4 = (1 - p*p)*p, chance5 = p*p*p,
                // chance6 = (1 - chance5)*p*p and chance7 = (1 - chance5 - chance6)*p. At
                // effective rating 3, p is 0.5, which gives chance5 0.125, chance6 0.21875 and
                // chance7 0.328125, so the pistol cut-offs are 0.125, 0.34375 and 0.671875.
                chance2 = chance1;
                chance3 = chance1 * chance1;
                chance4 = (1.0 - chance3) * chance1 + threshold;
                chance5 = chance1 * chance1 * chance1;
                chance6 = (1.0 - chance5) * chance1 * chance1 + threshold;
                chance7 = (1.0 - chance5 - chance6) * chance1;

                // From effective rating 4 upward, each ammunition stack holds twice the magazine
                // size.
                if (rat >= 4)
                {
                    ammoFactor = 2;
                }

                if(hasBlade)
                {
                    int blades = c.getAttributeValue(Attribute.Type.STR);
                    // Melee preference always gives the larger blade, damage STR/2 + 3. Otherwise
                    // it takes chance below p, else the knife at STR/2 + 1. With STR 5 these give
                    // 5 and 3.
                    if (chance < chance2 || preferMeleeOverRanged)
                    {
                        c.addWeapon(new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_Katana, blades / 2 + 3, -1, true, Squad_Manager.Equipment.Weapon.WeaponType.Blade));
                    }
                    else
                    {
                        c.addWeapon(new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_Knife, blades / 2 + 1, 0, true, Squad_Manager.Equipment.Weapon.WeaponType.Blade));
                    }
                }

                if (hasClub)
                {
                    int clubs = c.getAttributeValue(Attribute.Type.STR);
                    // A Security context always gets the electrical stun baton. Otherwise an
                    // effective rating of 2 or less gets the bat, and higher ratings get a baton
                    // only with melee preference, else no club.
                    if (dataset.Context == NpcGeneratorData.ContextType.Security)
                    {
                        Equipment.Weapon w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_StunBaton, 6, 0, false, Squad_Manager.Equipment.Weapon.WeaponType.Clubs);
                        w.Damage = Squad_Manager.Equipment.Weapon.DamageType.Electrical;
                        c.addWeapon(w);
                    }
                    else if (rat <= 2)
                    {
                        c.addWeapon(new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_BaseballBat, clubs / 2 + 1, 0, true, Squad_Manager.Equipment.Weapon.WeaponType.Clubs));
                    }
                    else if (preferMeleeOverRanged)
                    {
                        c.addWeapon(new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_ExtendableBaton, clubs / 2 + 1, 0, true, Squad_Manager.Equipment.Weapon.WeaponType.Clubs));
                    }
                }

                if (hasPistol)
                {
                    Equipment.Weapon w = null;
                    int gunAmmoAmount = 0;
                    Squad_Manager.Equipment.Weapon.WeaponType pistolType = Squad_Manager.Equipment.Weapon.WeaponType.UNKNOWN;
                    // There are four tiers. Below chance5 comes the smartgun heavy pistol, below
                    // chance5 + chance6 the laser-sighted light pistol, below chance5 + chance6 +
                    // chance7 the plain light pistol, and otherwise the single-shot hold-out.
                    // Above effective rating 6, chance6 exceeds 1, so only the first two tiers
                    // occur; at 7, chance5 is 0.512.
                    if (chance < chance5)
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_AresPredatorIV, 5, -1, true, Squad_Manager.Equipment.Weapon.WeaponType.HeavyPistol);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.HeavyPistol;
                        w.AmmoSize = gunAmmoAmount = 15;
                        w.addModification(Squad_Manager.Equipment.Weapon.SpecialModificationFlag.Smartgun);
                    }
                    else if (chance < chance5 + chance6)
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_FichettiSecurity600, 4, 0, true, Squad_Manager.Equipment.Weapon.WeaponType.LightPistol);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.LightPistol;
                        w.AmmoSize = gunAmmoAmount = 30;
                        w.RcAdditional = 1;
                        w.addModification(Squad_Manager.Equipment.Weapon.SpecialModificationFlag.LaserSight);
                    }
                    else if (chance < chance5 + chance6 + chance7)
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_ColtAmericaL36, 4, 0, true, Squad_Manager.Equipment.Weapon.WeaponType.LightPistol);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.LightPistol;
                        w.AmmoSize = gunAmmoAmount = 11;
                    }
                    else
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_StreetlineSpecial, 4, 0, true, Squad_Manager.Equipment.Weapon.WeaponType.HoldOut);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.HoldOut;
                        w.AmmoSize = gunAmmoAmount = 6;
                        w.setFireModes(Squad_Manager.Equipment.Weapon.FireModeFlag.SingleShot);
                    }

                    c.addWeapon(w);
                    // The stack holds the magazine size times ammoFactor. useAmmo is called on it
                    // before reload, and the same stack is then added to the character.
                    Squad_Manager.Equipment.Ammunition ammo = new Squad_Manager.Equipment.Ammunition(Squad_Manager.UI.Messages.AmmoName_Regular, pistolType, gunAmmoAmount * ammoFactor);
                    w.useAmmo(ammo);
                    w.reload();
                    c.addAmmunition(ammo);
                }

                // Uses the same cut-offs as the pistols: two assault rifles fill the upper tiers
                // and two submachine guns the lower ones.
                if (hasAutomatic)
                {
                    Equipment.Weapon w = null;
                    int gunAmmoAmount = 0;
                    Squad_Manager.Equipment.Weapon.WeaponType pistolType = Squad_Manager.Equipment.Weapon.WeaponType.UNKNOWN;
                    if (chance < chance5)
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_AresAlpha, 6, -1, true, Squad_Manager.Equipment.Weapon.WeaponType.AssaultRifle);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.AssaultRifle;
                        w.AmmoSize = gunAmmoAmount = 42;
                        w.RC = 2;
                        w.setFireModes(Squad_Manager.Equipment.Weapon.FireModeFlag.HM_SM_AM);
                        w.addModification(Squad_Manager.Equipment.Weapon.SpecialModificationFlag.Smartgun);
                    }
                    else if (chance < chance5 + chance6)
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_FNHAR, 6, -1, true, Squad_Manager.Equipment.Weapon.WeaponType.AssaultRifle);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.AssaultRifle;
                        w.AmmoSize = gunAmmoAmount = 35;
                        w.RC = 2;
                        w.setFireModes(Squad_Manager.Equipment.Weapon.FireModeFlag.HM_SM_AM);
                        w.addModification(Squad_Manager.Equipment.Weapon.SpecialModificationFlag.LaserSight);
                    }
                    else if (chance < chance5 + chance6 + chance7)
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_IngramSmartgun, 5, 0, true, Squad_Manager.Equipment.Weapon.WeaponType.SubmachineGun);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.SubmachineGun;
                        w.AmmoSize = gunAmmoAmount = 32;
                        w.setFireModes(Squad_Manager.Equipment.Weapon.FireModeFlag.BurstFire | Squad_Manager.Equipment.Weapon.FireModeFlag.FullAuto);
                        w.RC = 2;
                        w.RcAdditional = 1;
                        w.addModification(Squad_Manager.Equipment.Weapon.SpecialModificationFlag.Smartgun);
                    }
                    else
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_UziIV, 5, 0, true, Squad_Manager.Equipment.Weapon.WeaponType.SubmachineGun);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.SubmachineGun;
                        w.AmmoSize = gunAmmoAmount = 24;
                        w.setFireModes(Squad_Manager.Equipment.Weapon.FireModeFlag.BurstFire);
                        w.RcAdditional = 1;
                        w.addModification(Squad_Manager.Equipment.Weapon.SpecialModificationFlag.LaserSight);
                    }

                    c.addWeapon(w);
                    Squad_Manager.Equipment.Ammunition ammo = new Squad_Manager.Equipment.Ammunition(Squad_Manager.UI.Messages.AmmoName_Regular, pistolType, gunAmmoAmount * ammoFactor);
                    w.useAmmo(ammo);
                    w.reload();
                    c.addAmmunition(ammo);
                }

                if(hasRifle)
                {
                    Equipment.Weapon w = null;
                    int gunAmmoAmount = 0;
                    Squad_Manager.Equipment.Weapon.WeaponType pistolType = Squad_Manager.Equipment.Weapon.WeaponType.UNKNOWN;
                    // Longarm tiers use chance3 and chance4: below p*p comes the sniper rifle,
                    // below p*p + chance4 the shotgun, and otherwise the flechette weapon. With
                    // threshold 1 above effective rating 6, the flechette tier cannot occur.
                    if (chance < chance3)
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_WaltherMA2100, 7, -3, true, Squad_Manager.Equipment.Weapon.WeaponType.SniperRifle);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.SniperRifle;
                        w.AmmoSize = gunAmmoAmount = 10;
                        w.AmmoType = Squad_Manager.Equipment.Weapon.AmmunitionType.InternalMagazine;
                        w.RcAdditional = 1;
                        w.addModification(Squad_Manager.Equipment.Weapon.SpecialModificationFlag.Smartgun);
                    }
                    else if (chance < chance3 + chance4)
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_Remington990, 7, -1, true, Squad_Manager.Equipment.Weapon.WeaponType.Shotgun);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.Shotgun;
                        w.AmmoSize = gunAmmoAmount = 8;
                        w.AmmoType = Squad_Manager.Equipment.Weapon.AmmunitionType.InternalMagazine;
                        w.RcAdditional = 1;
                        w.addModification(Squad_Manager.Equipment.Weapon.SpecialModificationFlag.Scope);
                    }
                    else
                    {
                        w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_StreetSweeper, 7, 5, true, Squad_Manager.Equipment.Weapon.WeaponType.ShotgunFlechette);
                        pistolType = Squad_Manager.Equipment.Weapon.WeaponType.ShotgunFlechette;
                        // The break-action weapon holds 1 round while 5 rounds, times ammoFactor,
                        // go into the stack.
                        w.AmmoSize = 1; gunAmmoAmount = 5;
                        w.AmmoType = Squad_Manager.Equipment.Weapon.AmmunitionType.BreakAction;
                        w.RangeType = Squad_Manager.Equipment.Weapon.WeaponType.Taser;
                        w.setFireModes(Squad_Manager.Equipment.Weapon.FireModeFlag.SingleShot);
                        w.Damage = Squad_Manager.Equipment.Weapon.DamageType.FlechetteOnly;
                    }

                    c.addWeapon(w);
                    Squad_Manager.Equipment.Ammunition ammo = new Squad_Manager.Equipment.Ammunition(Squad_Manager.UI.Messages.AmmoName_Regular, pistolType, gunAmmoAmount * ammoFactor);
                    w.useAmmo(ammo);
                    w.reload();
                    c.addAmmunition(ammo);
                }
                
                // Heavy Weapons gives the machine gun only 40 percent of the time, and its
                // ammunition is typed by the weapon's own Type.
                if (hasHeavyWeapon && dataset.RNG.UniformDeviate(0, 1) < 0.4)
                {
                    Equipment.Weapon w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_IngramWhiteKnight, 6, -1, true, Squad_Manager.Equipment.Weapon.WeaponType.LightMachineGun);
                    w.AmmoSize = 50;
                    w.RC = 5;
                    w.RcAdditional = 1;
                    w.setFireModes(Squad_Manager.Equipment.Weapon.FireModeFlag.BurstFire | Squad_Manager.Equipment.Weapon.FireModeFlag.FullAuto);
                    c.addWeapon(w);

                    Squad_Manager.Equipment.Ammunition ammo = new Squad_Manager.Equipment.Ammunition(Squad_Manager.UI.Messages.AmmoName_Regular, w.Type, w.AmmoSize * ammoFactor);
                    w.useAmmo(ammo);
                    w.reload();
                    c.addAmmunition(ammo);
                }
            }
            else if (dataset.Rating == 7)
            {
                // Rating 7 characters get no weapon for any other skill.
                if (hasPistol)
                {
                    Equipment.Weapon w = new Equipment.Weapon(Squad_Manager.UI.Messages.Equip_StreetlineSpecial, 4, 0, true, Squad_Manager.Equipment.Weapon.WeaponType.HoldOut);
                    w.setFireModes(Squad_Manager.Equipment.Weapon.FireModeFlag.SingleShot);
                    w.AmmoSize = 6;
                    c.addWeapon(w);

                    Squad_Manager.Equipment.Ammunition ammo = new Squad_Manager.Equipment.Ammunition(Squad_Manager.UI.Messages.AmmoName_Regular, w.Type, w.AmmoSize * 1);
                    w.useAmmo(ammo);
                    w.reload();
                    c.addAmmunition(ammo);
                }
            }
        }

        /// <summary>
        /// Lists names for the dataset's context and rating, falling back to the "default" table
        /// (context UNKNOWN, rating -1), so the XML needs those defaults. Names without a
        /// prerequisite, or with a non-attribute prerequisite, are listed. "magic" names need a
        /// Magic context or a Magician or Adept focus. "resonance" names need a Matrix context or a
        /// Hacker focus. Other attribute prerequisites are left out.
        /// </summary>
        public List<string> getSuggestedNames()
        {
            var names = new List<string>();

            // Sanitize result
            NpcGeneratorData.ContextType context = NpcGeneratorData.ContextType.UNKNOWN;
            if (NameTable.ContainsKey(dataset.Context))
            {
                context = dataset.Context;
            }

            int rating = -1;
            // The rating fallback is checked only inside the chosen context, so each context table
            // needs its own default rating entry.
            if (NameTable[context].ContainsKey(dataset.Rating))
            {
                rating = dataset.Rating;
            }

            foreach (string name in NameTable[context][rating].Keys)
            {
                if (NameTable[context][rating][name] != null)
                {
                    var preq = NameTable[context][rating][name].Value;
                    if (preq.Key == "attribute")
                    {
                        if (preq.Value == "magic")
                        {
                            if (dataset.Context == NpcGeneratorData.ContextType.Magic || dataset.Focus == NpcGeneratorData.FocusType.Magician || dataset.Focus == NpcGeneratorData.FocusType.Adept)
                            {
                                names.Add(name);
                                continue;
                            }
                        }
                        else if (preq.Value == "resonance")
                        {
                            if (dataset.Context == NpcGeneratorData.ContextType.Matrix || dataset.Focus == NpcGeneratorData.FocusType.Hacker)
                            {
                                names.Add(name);
                                continue;
                            }
                        }
                    }
                    else // Any other prerequisite does not restrict the suggestion
                    {
                        names.Add(name);
                    }
                }
                else
                {
                    names.Add(name);
                }
            }

            return names;
        }

        /// <summary>
        /// Returns the display names of the skill set that getRegularSkillSet chooses, mapping each
        /// key through SkillMap with spaces removed.
        /// </summary>
        public List<string> getPossibleSkills()
        {
            var skills = new List<String>();

            var gatheredSkills = this.getRegularSkillSet();
            foreach(string skill in gatheredSkills.Skills.Keys)
            {
                skills.Add(SkillMap[skill.Replace(" ", "")].Name);
            }

            return skills;
        }

        /// <summary>
        /// Looks up a base name in the same fallback table as getSuggestedNames and returns its
        /// prerequisite pair. It returns null for a null name, an unknown name, or a name without a
        /// prerequisite. Results, nulls included, are cached by name only, so the cache assumes the
        /// dataset's context and rating keep selecting the same table.
        /// </summary>
        private KeyValuePair<string, string>? nameHasPrerequisites(string name)
        {
            if (name == null)
            {
                return null;
            }

            if (prereqCache == null)
            {
                prereqCache = new Dictionary<string, KeyValuePair<string, string>?>();
            }

            if (prereqCache.ContainsKey(name))
            {
                return prereqCache[name];
            }
            // Sanitize result
            NpcGeneratorData.ContextType context = NpcGeneratorData.ContextType.UNKNOWN;
            if (NameTable.ContainsKey(dataset.Context))
            {
                context = dataset.Context;
            }

            int rating = -1;
            if (NameTable[context].ContainsKey(dataset.Rating))
            {
                rating = dataset.Rating;
            }

            KeyValuePair<string, string>? result = null;
            if (NameTable[context][rating].ContainsKey(name))
            {
                if (NameTable[context][rating][name] != null)
                {
                    result = NameTable[context][rating][name].Value;
                }
            }

            // Add to cache
            prereqCache[name] = result;

            // Evaluate and return result
            return result;
        }

        /// <summary>
        /// Loads the generator tables into the static fields from NpcGeneratorData.xml in the root
        /// directory, validated against SquadManagerSchema.xsd. It runs only while one of the four
        /// checked tables is null. Any exception is caught and dropped: tables assigned before the
        /// failure stay, later ones stay null, and the next constructor call tries again.
        /// </summary>
        private static void initialize()
        {
            if (SkillSets == null || AttributeSets == null || SkillMap == null || NameTable == null)
            {
                string genFile = Squad_Manager.UI.Form1.getRootDir() + "NpcGeneratorData.xml";
                // The two-letter UI language code in lower case, used to filter specializations
                // and names by language.
                string localeName = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
                
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With XmlResolver set to null, the document does not resolve external
                    // resources while loading.
                    doc.XmlResolver = null;
                    doc.Load(genFile);
                    // Validate with a null handler throws on the first schema error, which the
                    // catch below absorbs.
                    doc.Schemas.Add(null, Squad_Manager.UI.Form1.getRootDir() + "SquadManagerSchema.xsd"); // Validate data against xml-schema
                    doc.Validate(null);

                    XmlNodeList tags = doc.GetElementsByTagName("SRSquadManager");
                    XmlNode parentNode = null;
                    // Only the first SRSquadManager element is searched for a direct GeneratorData
                    // child.
                    foreach (XmlNode node in tags[0].ChildNodes)
                    {
                        if (node.Name == "GeneratorData")
                        {
                            parentNode = node;
                            break;
                        }
                    }
                    if (parentNode == null)
                    {
                        throw new Exception();  // Will be catched immediately!
                    }
                    // The queries that follow start with //, so XPath searches the whole document
                    // for these elements, not just the part below GeneratorData.
                    XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
                    nsMgr.AddNamespace("fu", "http://www.squadtool.example/sr/squad_manager");

                    // Load all attribute sets
                    XmlNodeList attributeSets = parentNode.SelectNodes("//fu:AttributeSet[@Name]", nsMgr);

                    // Load all skillsets
                    XmlNodeList skillSets = parentNode.SelectNodes("//fu:SkillSet[@Name]", nsMgr);

                    // Load all name tables
                    XmlNodeList nameTable = parentNode.SelectNodes("//fu:NameTable/fu:Context[@type]", nsMgr);

                    // Parse attreibute sets
                    AttributeSets = new Dictionary<string, AttributeSet>();
                    foreach (XmlNode node in attributeSets)
                    {
                        string name = node.Attributes["Name"].Value;
                        AttributeSet set = new AttributeSet(name);

                        // Main and Dump hold space-separated names that must match Attribute.Type
                        // members exactly, since Enum.Parse throws on anything else and that ends
                        // the load. A later set with the same name replaces an earlier one.
                        string[] split = node.SelectSingleNode("fu:Main", nsMgr).InnerText.Split(new char[] {' '});
                        foreach (string at in split)
                        {
                            set.Main.Add((Attribute.Type)Enum.Parse(typeof(Attribute.Type), at));
                        }
                        split = node.SelectSingleNode("fu:Dump", nsMgr).InnerText.Split(new char[] { ' ' });
                        foreach (string at in split)
                        {
                            set.Dump.Add((Attribute.Type)Enum.Parse(typeof(Attribute.Type), at));
                        }
                        AttributeSets[name] = set;
                    }

                    // Parse skillsets
                    SkillSets = new Dictionary<string, SkillSet>();
                    foreach (XmlNode parent in skillSets)
                    {
                        // Skill set names and skill keys are lower-cased here, which is why
                        // generation looks them up in lower case.
                        string name = parent.Attributes["Name"].Value.ToLower();
                        SkillSet set = new SkillSet(name);

                        foreach (XmlNode child in parent.SelectNodes("fu:Skill", nsMgr))
                        {
                            bool? freq = null;
                            if (child.Attributes["frequency"] != null && child.Attributes["frequency"].Value == "always")
                            {
                                freq = true;
                            }
                            else if (child.Attributes["frequency"] != null && child.Attributes["frequency"].Value == "rare")
                            {
                                freq = false;
                            }
                            set.Skills[child.InnerText.ToLower()] = freq;

                            if (child.Attributes["specializations"] != null)
                            {
                                List<string> lang = new List<string>();
                                // Tokens are split on spaces. A token ending in ":" is a language
                                // tag whose first two letters are compared with the UI language,
                                // switching the following tokens on or off, and tokens before any
                                // tag always count. Underscores become spaces. Example: "a aa: b_c
                                // bb: d" under UI language aa keeps "a" and "b c".
                                string[] attributes = child.Attributes["specializations"].Value.Split(new char[] { ' ' });
                                bool doAdd = true; // By default all attributes apply
                                foreach (string attribute in attributes)
                                {
                                    if (attribute.EndsWith(":"))
                                    {
                                        if (attribute.Substring(0, 2).ToLower() == localeName)
                                        {
                                            doAdd = true;
                                        }
                                        else
                                        {
                                            doAdd = false;
                                        }
                                    }
                                    else if (doAdd)
                                    {
                                        lang.Add(attribute.Replace('_', ' '));
                                    }
                                }
                                if (lang.Count > 0)
                                {
                                    set.Specializations[child.InnerText.ToLower()] = lang;
                                }
                            }
                        }

                        SkillSets[name] = set;
                    }

                    // Load a mapping to aid skill identification via name
                    SkillMap = new Dictionary<string, Skill>();
                    // Keys are English names lower-cased without spaces, group members included. A
                    // later skill with the same key replaces an earlier one.
                    foreach (Skill skill in Skill.AllSkills)
                    {
                        SkillMap[Skill.translateLocalSkillToEnglish(skill.getName()).ToLower().Replace(" ", "")] = skill;
                        if (skill.isGroup())
                        {
                            foreach(Skill subSkill in skill.Group)
                            {
                                SkillMap[Skill.translateLocalSkillToEnglish(subSkill.getName()).ToLower().Replace(" ", "")] = subSkill;
                            }
                        }
                    }

                    // Initialize the melee and ranged combat skill tables with their basic skills (for later selection)
                    meleeCombatSkills = new SortedSet<string>();
                    // Stored lower-cased but with spaces, matching the skill set keys they are
                    // compared with.
                    meleeCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_CloseCombat).ToLower());
                    meleeCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_Blades).ToLower());
                    meleeCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_Clubs).ToLower());
                    meleeCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_UnarmedCombat).ToLower());
                    meleeCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_ExoticMeleeWeapon).ToLower());
                    rangedCombatSkills = new SortedSet<string>();
                    rangedCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_Firearms).ToLower());
                    rangedCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_Longarms).ToLower());
                    rangedCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_Pistols).ToLower());
                    rangedCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_Automatics).ToLower());
                    rangedCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_Gunnery).ToLower());
                    rangedCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_Archery).ToLower());
                    rangedCombatSkills.Add(Skill.translateLocalSkillToEnglish(Squad_Manager.UI.Messages.Skill_HeavyWeapons).ToLower());

                    // Parse nametables
                    NameTable = new Dictionary<NpcGeneratorData.ContextType, Dictionary<int, Dictionary<string, KeyValuePair<string, string>?>>>();
                    // A context of "default" becomes UNKNOWN; other names are parsed
                    // case-insensitively into a ContextType.
                    foreach (XmlNode parent in nameTable)
                    {
                        string tableType = parent.Attributes["type"].Value;
                        NpcGeneratorData.ContextType type = NpcGeneratorData.ContextType.UNKNOWN;
                        if (tableType.ToLower() != "default")
                        {
                            Enum.TryParse<NpcGeneratorData.ContextType>(tableType, true, out type);
                        }

                        Dictionary<int, Dictionary<string, KeyValuePair<string, string>?>> ratings = new Dictionary<int, Dictionary<string, KeyValuePair<string, string>?>>();
                        foreach (XmlNode child in parent.SelectNodes("fu:Rating[@type]", nsMgr))
                        {
                            string ratingType = child.Attributes["type"].Value.ToLower();

                            // Rating text "primerunner" maps to 8, "bystander" to 7 and "default"
                            // to -1. Anything else must be an integer for Convert.ToInt32.
                            int rating = -1;
                            if (ratingType == "primerunner")
                            {
                                rating = 8;
                            }
                            else if (ratingType == "bystander")
                            {
                                rating = 7;
                            }
                            else if (ratingType != "default")
                            {
                                rating = Convert.ToInt32(ratingType);
                            }

                            Dictionary<string, KeyValuePair<string, string>?> names = new Dictionary<string, KeyValuePair<string, string>?>();
                            foreach (XmlNode name in child.SelectNodes("fu:Name", nsMgr))
                            {
                                // Names tagged with another language are skipped; untagged names
                                // are kept for every language.
                                if (name.Attributes["lang"] != null && name.Attributes["lang"].Value.ToLower() != localeName)
                                {
                                    continue;
                                }

                                string genName = name.InnerText;
                                KeyValuePair<string, string>? prerequisite = null;
                                // A prerequisite reads key:value, so "race:x" gives key "race" and
                                // value "x". A name repeated within one rating replaces its
                                // earlier entry.
                                if (name.Attributes["prerequisite"] != null)
                                {
                                    string[] split = name.Attributes["prerequisite"].Value.Split(new char[] { ':' });
                                    prerequisite = new KeyValuePair<string, string>(split[0], split[1]);
                                }

                                names[genName] = prerequisite;
                            }
                            ratings[rating] = names;
                        }

                        NameTable[type] = ratings;
                    }
                }
                catch (Exception)
                {
                    // Not reachable if app is properly installed, thus silently handle
                }
            }
        }
    }
}
