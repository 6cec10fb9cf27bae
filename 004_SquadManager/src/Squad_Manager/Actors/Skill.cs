/*
 * Defines the skill model and loads the program's master skill list from XML once, the first time
 * the Skill class is used. The static constructor first builds a map from each English skill name
 * to its display name in the current UI culture. It then loads and schema-validates Skills.xml,
 * and parses every Skill element under AllSkills into AllSkills through parseSkill, showing an
 * error box instead of throwing if anything fails. parseSkill recurses into Group elements, so a
 * group skill holds child skills that reuse the group's linked attribute unless they declare their
 * own. Instances then compute dice pools from rank, specialization and the linked attribute's
 * value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using Squad_Manager.UI;

namespace Squad_Manager.Actors
{
    /// <summary>
    /// A rated skill tied to one attribute, optionally specialized or acting as a group of other
    /// skills; m_group being non-null is what makes it a group.
    /// </summary>
    public class Skill
    {
        /// <summary>
        /// Stays null until the static constructor gets past the AllSkills lookup. A failure while
        /// parsing individual skills leaves the list partly filled, because it is assigned before
        /// the parsing loop.
        /// </summary>
        protected static List<Skill> allSkills = null;
        public static List<Skill> AllSkills
        {
            get
            {
                return (Skill.allSkills);
            }
        }
        /// <summary>
        /// Keys are English skill names from the "en" resources; values are the same names in the
        /// current UI culture, so under an English UI each key maps to itself.
        /// </summary>
        private static Dictionary<string, string> skillTranslations;
        /// <summary>
        /// Runs once before the first use of Skill. The translation map must be filled before the
        /// XML is parsed, because parseSkill translates each name through it.
        /// </summary>
        static Skill()
        {
            Skill.skillTranslations = new Dictionary<string, string>(22);
            // Why the heck is there no simple way to set the cultureinfo for the whole loading?
            CultureInfo ci = new CultureInfo("en");
            // Each entry reads the English text explicitly with the "en" culture, while the
            // Messages property returns the current-culture text. A repeated English key would
            // silently overwrite the earlier entry rather than throw, since this uses the indexer
            // and not Add.
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Athletics", ci)] = Messages.Skill_Athletics;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Conjuring", ci)] = Messages.Skill_Conjuring;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Biotech", ci)] = Messages.Skill_Biotech;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Cracking", ci)] = Messages.Skill_Cracking;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Influence", ci)] = Messages.Skill_Influence;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Electronics", ci)] = Messages.Skill_Electronics;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Firearms", ci)] = Messages.Skill_Firearms;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Stealth", ci)] = Messages.Skill_Stealth;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Sorcery", ci)] = Messages.Skill_Sorcery;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Mechanic", ci)] = Messages.Skill_Mechanic;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_CloseCombat", ci)] = Messages.Skill_CloseCombat;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Outdoors", ci)] = Messages.Skill_Outdoors;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Tasking", ci)] = Messages.Skill_Tasking;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Gymnastics", ci)] = Messages.Skill_Gymnastics;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_EscapeArtist", ci)] = Messages.Skill_EscapeArtist;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_ExoticRangedWeapon", ci)] = Messages.Skill_ExoticRangedWeapon;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_ExoticMeleeWeapon", ci)] = Messages.Skill_ExoticMeleeWeapon;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Forgery", ci)] = Messages.Skill_Forgery;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Palming", ci)] = Messages.Skill_Palming;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Gunnery", ci)] = Messages.Skill_Gunnery;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Longarms", ci)] = Messages.Skill_Longarms;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Infiltration", ci)] = Messages.Skill_Infiltration;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Blades", ci)] = Messages.Skill_Blades;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Clubs", ci)] = Messages.Skill_Clubs;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Pistols", ci)] = Messages.Skill_Pistols;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Archery", ci)] = Messages.Skill_Archery;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Locksmith", ci)] = Messages.Skill_Locksmith;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Automatics", ci)] = Messages.Skill_Automatics;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_HeavyWeapons", ci)] = Messages.Skill_HeavyWeapons;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_UnarmedCombat", ci)] = Messages.Skill_UnarmedCombat;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_ThrowingWeapons", ci)] = Messages.Skill_ThrowingWeapons;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Parachuting", ci)] = Messages.Skill_Parachuting;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Diving", ci)] = Messages.Skill_Diving;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Dodge", ci)] = Messages.Skill_Dodge;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_PilotGroundCraft", ci)] = Messages.Skill_PilotGroundCraft;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_PilotExoticVehicle", ci)] = Messages.Skill_PilotExoticVehicle;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_PilotAircraft", ci)] = Messages.Skill_PilotAircraft;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_PilotAnthroform", ci)] = Messages.Skill_PilotAnthroform;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_PilotAerospace", ci)] = Messages.Skill_PilotAerospace;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_PilotWatercraft", ci)] = Messages.Skill_PilotWatercraft;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Climbing", ci)] = Messages.Skill_Climbing;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Running", ci)] = Messages.Skill_Running;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Swimming", ci)] = Messages.Skill_Swimming;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Intimidation", ci)] = Messages.Skill_Intimidation;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Leadership", ci)] = Messages.Skill_Leadership;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Etiquette", ci)] = Messages.Skill_Etiquette;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Con", ci)] = Messages.Skill_Con;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Instruction", ci)] = Messages.Skill_Instruction;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Negotiation", ci)] = Messages.Skill_Negotiation;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Assensing", ci)] = Messages.Skill_Assensing;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Shadowing", ci)] = Messages.Skill_Shadowing;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Artisan", ci)] = Messages.Skill_Artisan;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Navigation", ci)] = Messages.Skill_Navigation;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Tracking", ci)] = Messages.Skill_Tracking;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Disguise", ci)] = Messages.Skill_Disguise;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Perception", ci)] = Messages.Skill_Perception;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Computer", ci)] = Messages.Skill_Computer;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_DataSearch", ci)] = Messages.Skill_DataSearch;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_ElectronicWarfare", ci)] = Messages.Skill_ElectronicWarfare;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_FirstAid", ci)] = Messages.Skill_FirstAid;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_AutomotiveMechanic", ci)] = Messages.Skill_AutomotiveMechanic;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Hacking", ci)] = Messages.Skill_Hacking;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Hardware", ci)] = Messages.Skill_Hardware;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_IndustrialMechanic", ci)] = Messages.Skill_IndustrialMechanic;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Cybertechnology", ci)] = Messages.Skill_Cybertechnology;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_AeronauticsMechanic", ci)] = Messages.Skill_AeronauticsMechanic;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Cybercombat", ci)] = Messages.Skill_Cybercombat;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Medicine", ci)] = Messages.Skill_Medicine;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_NauticalMechanic", ci)] = Messages.Skill_NauticalMechanic;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Software", ci)] = Messages.Skill_Software;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Demolitions", ci)] = Messages.Skill_Demolitions;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Armorer", ci)] = Messages.Skill_Armorer;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_AstralCombat", ci)] = Messages.Skill_AstralCombat;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Survival", ci)] = Messages.Skill_Survival;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Counterspelling", ci)] = Messages.Skill_Counterspelling;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Binding", ci)] = Messages.Skill_Binding;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Summoning", ci)] = Messages.Skill_Summoning;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_RitualSpellcasting", ci)] = Messages.Skill_RitualSpellcasting;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Spellcasting", ci)] = Messages.Skill_Spellcasting;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Banishing", ci)] = Messages.Skill_Banishing;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Decompiling", ci)] = Messages.Skill_Decompiling;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Compiling", ci)] = Messages.Skill_Compiling;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Registering", ci)] = Messages.Skill_Registering;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_AnimalHusbandry", ci)] = Messages.Skill_AnimalHusbandry;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_AnimalHandling", ci)] = Messages.Skill_AnimalHandling;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_AnimalTraining", ci)] = Messages.Skill_AnimalTraining;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Riding", ci)] = Messages.Skill_Riding;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_VetTech", ci)] = Messages.Skill_VetTech;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Flight", ci)] = Messages.Skill_Flight;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Arcana", ci)] = Messages.Skill_Arcana;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Enchanting", ci)] = Messages.Skill_Enchanting;
            Skill.skillTranslations[Messages.ResourceManager.GetString(
                "Skill_Chemistry", ci)] = Messages.Skill_Chemistry;

            // The SR4 skill set
            try
            {
                // Validating against the XSD
                XmlDocument doc = new XmlDocument();
                // With no resolver, the document does not fetch external resources referenced from
                // the XML while loading.
                doc.XmlResolver = null;
                // The path is built by plain concatenation, so getRootDir must return a path that
                // already ends in a separator.
                doc.Load(Form1.getRootDir()+"Skills.xml");
                // The schema is attached after loading, so Load itself does not validate; Validate
                // with a null handler throws XmlSchemaValidationException on the first error,
                // which the first catch below reports.
                doc.Schemas.Add(null,
                    Form1.getRootDir()+"SquadManagerSchema.xsd");
                doc.Validate(null);

                // Skills are expected to be the entire "AllSkills" section.
                XmlNodeList 
                    nl = doc.GetElementsByTagName("SRSquadManager");
                // Only the first SRSquadManager element is searched, and only its direct children;
                // the first child named AllSkills wins if there are several.
                XmlNode skills = null;
                foreach (XmlNode n in nl[0].ChildNodes)
                {
                    if (n.Name == "AllSkills")
                    {
                        skills = n;
                        break;
                    }
                }

                // A file that validates but has no AllSkills section still ends up in the general
                // catch with a readable message.
                if (skills == null)
                    throw new Exception(
UI.Messages.NoSkillsFoundInTheConfigurationFile);

                // The capacity counts every child node, including ones that are not Skill
                // elements, so it can exceed the number actually added; TrimExcess below shrinks
                // it afterwards.
                Skill.allSkills = new List<Skill>(
                    skills.ChildNodes.Count);
                // Top-level skills get no inherited attribute, so each one must carry its own
                // LinkedAttribute or parseSkill throws.
                foreach (XmlNode n in skills.ChildNodes)
                    if (n.Name == "Skill")
                        Skill.allSkills.Add(parseSkill(n));
                Skill.allSkills.TrimExcess();
            }
            catch (XmlSchemaValidationException xve)
            {
                // Errors are shown rather than rethrown so the type still initializes; AllSkills
                // may then be null or incomplete, and callers see no exception.
                MessageBox.Show(
                    Messages.AnErrorOccuredWhileCheckingTheSkillList +
                    xve.Message,
                    Application.ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                // Catches everything else, including parse errors thrown from parseSkill such as a
                // bad attribute name or a non-numeric rank.
                MessageBox.Show(
                    Messages.AnErrorOccuredWhileLoadingTheSkillList +
                    ex.Message,
                    Application.ProductName, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Dictionary lookup with fallback: a name missing from the map, such as a skill only
        /// defined in the XML, comes back unchanged instead of throwing.
        /// </summary>
        public static string translateEnglishSkillToLocale(
            string english)
        {
            if (Skill.skillTranslations.ContainsKey(english))
                return Skill.skillTranslations[english];
            return english;
        }

        /// <summary>
        /// Reverse lookup done as a linear scan over the values. If two English names share one
        /// localized text, whichever the dictionary enumerates first is returned. Unknown text
        /// comes back unchanged.
        /// </summary>
        public static string translateLocalSkillToEnglish(
            string locale)
        {
            string eng = locale;
            foreach (var skill in Skill.skillTranslations)
            {
                if (skill.Value == locale)
                {
                    eng = skill.Key;
                    break;
                }
            }
            return eng;
        }

        /// <summary>
        /// Sorts first by the linked attributes' t value cast to byte, then by name, so skills
        /// sharing that value end up next to each other in alphabetical order.
        /// </summary>
        public class SkillComparer : IComparer<Skill>
        {
            public int Compare(Skill x, Skill y)
            {
                // Subtracting the two byte values gives a negative, zero or positive result
                // without overflow, because both fit in an int.
                if (x.m_attr.t != y.m_attr.t)
                    return (byte)x.m_attr.t - (byte)y.m_attr.t;
                else
                    return x.m_name.CompareTo(y.m_name);
            }
        }


        /// <summary>
        /// Entry point for top-level skills; passing null means the node must name its own
        /// LinkedAttribute.
        /// </summary>
        public static Skill parseSkill(XmlNode node)
        {
            return parseSkill(node, null);
        }
        // SR4 skills are attribute based. Gimme dat attrib!
        public static Skill parseSkill(XmlNode skill, Attribute att)
        {
            Skill newSkill = null;
            // The name attribute is required; the raw English text here is what gets translated
            // before the Skill is built.
            string name = skill.Attributes["name"].InnerText;
            int rank = 0;

            // Attribute, potentially overloaded by the group.
            XmlNode node = skill.FirstChild;
            while (node != null && (node.Name != "LinkedAttribute"))
                node = node.NextSibling;
            // An explicit LinkedAttribute overrides the one inherited from a group. Both the full
            // name and the three-letter code are accepted, for example "Agility" and "AGI" give
            // the same type. The result is a fresh Attribute built with zeros, not a character's
            // own attribute, which is why updateLinkedAttribute exists.
            if (node != null)
            {
                string attribute = node.InnerText;
                if (attribute == "Body" || attribute == "BOD")
                    att = new Attribute(0, 0, 0, Attribute.Type.BOD);
                else if (attribute == "Agility" || attribute == "AGI")
                    att = new Attribute(0, 0, 0, Attribute.Type.AGI);
                else if (attribute == "Reaction" || attribute == "REA")
                    att = new Attribute(0, 0, 0, Attribute.Type.REA);
                else if (attribute == "Strength" || attribute == "STR")
                    att = new Attribute(0, 0, 0, Attribute.Type.STR);
                else if (attribute == "Charisma" || attribute == "CHA")
                    att = new Attribute(0, 0, 0, Attribute.Type.CHA);
                else if (attribute == "Intuition" || attribute == "INT")
                    att = new Attribute(0, 0, 0, Attribute.Type.INT);
                else if (attribute == "Logic" || attribute == "LOG")
                    att = new Attribute(0, 0, 0, Attribute.Type.LOG);
                else if (attribute == "Willpower" || attribute == "WIL")
                    att = new Attribute(0, 0, 0, Attribute.Type.WIL);
                else if (attribute == "Magic" || attribute == "MAG")
                    att = new Attribute(0, 0, 0, Attribute.Type.MAG);
                else if (attribute == "Resonance" || attribute == "RES")
                    att = new Attribute(0, 0, 0, Attribute.Type.RES);
                else
                    throw new Exception(String.Format(
                        "Wrong attribute: \"{0}\"", attribute));
            }
            // Reached when neither the node nor the enclosing group supplied an attribute, which
            // for grouped skills means the group itself had none.
            if (att == null)
            {
                throw new Exception(String.Format(
                    "Missing attribute for \"{0}\"", name));
            }

            // Rank
            node = skill.FirstChild;
            while (node != null && (node.Name != "Rank"))
                node = node.NextSibling;
            // A missing Rank leaves 0; text that is not a whole number makes Convert throw, which
            // aborts the whole skill list load.
            if (node != null)
                rank = Convert.ToInt32(node.InnerText);


            // Skill object
            newSkill = new Skill(Skill.translateEnglishSkillToLocale(name), att, rank);
            // An unrecognized source token is ignored, so the skill keeps the Shadowrun4 default
            // set by the constructor.
            if (skill.Attributes["source"] != null)
            {
                var rb = Squad_Manager.UI.Options.rulebookFromToken(
                    skill.Attributes["source"].Value);
                if (rb != Squad_Manager.UI.Options.Rulebook.UNKNOWN)
                    newSkill.m_source = rb;
            }

            // Specialization
            node = skill.FirstChild;
            while (node != null && (node.Name != "Specialization"))
                node = node.NextSibling;
            // This is applied before the Group is parsed, and the first addSkillToGroup call
            // clears m_special, so a group node ends up with no specialization even if it declares
            // one.
            if (node != null)
                newSkill.Specialization = node.InnerText;

            // Group
            node = skill.FirstChild;
            while (node != null && (node.Name != "Group"))
                node = node.NextSibling;
            // Only direct Skill children of Group are parsed, each recursively with this skill's
            // attribute object. Children without their own LinkedAttribute therefore share one
            // Attribute instance with the group.
            if (node != null)
            {
                // Children...
                for (XmlNode child = node.FirstChild;
                    child != null;
                    child = child.NextSibling)
                {
                    if (child.Name == "Skill")
                        newSkill.addSkillToGroup(parseSkill(child, att));
                }
            }

            return newSkill;
        }


		/// <summary>
		/// Holds the localized display name, not the English key; use translateLocalSkillToEnglish
		/// to get the key back.
		/// </summary>
		private string m_name;
		/// <summary>
		/// Null means not specialized; any non-null string, including an empty one, counts as a
		/// specialization in isSpecialized and getDice.
		/// </summary>
		private string m_special;
		private int m_rank;
		private Attribute m_attr;
        private Options.Rulebook m_source;

		private List<Skill> m_group;



		/// <summary>
		/// Every new skill starts as a non-group with the Shadowrun4 source; only parseSkill or
		/// clone change the source afterwards.
		/// </summary>
		public Skill(string name, Attribute linkedAttr, int rank, 
            string specialization = null)
		{
			m_name = name;
			m_attr = linkedAttr;
			m_rank = rank;
			m_special = specialization;
			m_group = null;
            m_source = Options.Rulebook.Shadowrun4;
		}

        // Very shallow and stupid cloning method
        public Skill clone()
        {
            // The attribute object is passed by reference, so the copy and the original read the
            // same attribute until one of them calls updateLinkedAttribute.
            Skill s = new Skill(this.m_name, this.m_attr, this.m_rank, this.m_special);
            if (this.m_group != null)
            {
                // Only the list is new. The grouped Skill objects inside it are the same instances
                // as the original's, so changing a member's rank shows in both.
                s.m_group = new List<Skill>(this.m_group.Count);
                s.m_group.AddRange(this.m_group);
            }
            s.m_source = this.m_source;
            return s;
        }
		
		public override string ToString()
		{
			// Group skills get the localized group label appended to their name for display.
			if (m_group == null)
				return getName();
			else
				return getName() + " " + Messages.Bracket_Group;
		}
		
		public string getName()
		{
			return Name;
		}

        public string Name
		{
            get
            {
                return (m_name);
            }
        }

		/// <summary>
		/// Becomes true on the first addSkillToGroup call and stays true, since nothing here sets
		/// m_group back to null.
		/// </summary>
		public bool isGroup()
		{
			return (m_group != null);
		}
		public bool isSpecialized()
		{
			return (m_special != null);
		}

		public Attribute getLinkedAttribute()
		{
			return m_attr;
		}
        // When a group gets a reference to the attribute of a character,
        // it is propagated to the skills of that group
        public void updateLinkedAttribute(Attribute a)
        {
            m_attr = a;
        }

		public void addSkillToGroup(Skill groupedSkill)
		{
			// The first grouped skill creates the list and drops any specialization, so a skill is
			// never both a group and specialized at that point.
			if (m_group == null)
			{
				m_group = new List<Skill>();
				m_special = null;
			}

			m_group.Add(groupedSkill);
		}
		
		/// <summary>
		/// Rank plus a flat 2 when a specialization is both requested and present. For example,
		/// rank 3 with a specialization gives 5 for true and 3 for false; rank 3 without one gives
		/// 3 either way.
		/// </summary>
		public int getDice(bool Specialization)
		{
			int dice;
			dice = m_rank;

			if (Specialization && m_special != null)
				dice += 2;

			return dice;
		}


		public int getAttribute()
		{
			// Reads the current value of whichever Attribute object is linked, so the result
			// changes when that object changes or is swapped.
			return m_attr.Value;
		}

		/// <summary>
		/// Skill dice plus attribute value. Rank 3, a specialization and an attribute value of 4
		/// give 3 + 2 + 4 = 9 for true, and 7 for false.
		/// </summary>
		public int getTotalDice(bool Specialization)
		{
			return getDice(Specialization) + getAttribute();
		}

		public int Rank
		{
			get
			{
				return m_rank;
			}
			// No range check: any int, including negative values, is stored and flows straight
			// into getDice.
			set
			{
				m_rank = value;
			}
		}
		
		/// <summary>
		/// Returns the live list, or null for a non-group; callers that add to it change this
		/// skill's group directly.
		/// </summary>
		public List<Skill> Group
		{
			get
			{
				return m_group;
			}
		}

		public string Specialization
		{
			get
			{
				return m_special;
			}
			set
			{
				m_special = value;
			}
		}

        /// <summary>
        /// Read-only from outside; it is set only by the constructor default, parseSkill from the
        /// source attribute, or clone.
        /// </summary>
        public Options.Rulebook Source
        {
            get
            {
                return (m_source);
            }
        }
	}
}
