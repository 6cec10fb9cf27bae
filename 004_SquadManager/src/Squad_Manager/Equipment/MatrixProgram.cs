/*
 * A lookup table pairs each program's English name with its German name and the English name of
 * the skill used with it. Two static helpers search that table. Each instance holds a type, name,
 * rank and active flag, and raises OnChange only when the flag really flips. exportToXML and
 * importFromXML round-trip an instance through a Program element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Squad_Manager.Actors;

namespace Squad_Manager.Equipment
{
    /// <summary> A program that runs on a matrix node (e.g. a commlink). Only loaded (active) programs can be used. </summary>
    public class MatrixProgram
    {
        public enum ProgramType : byte { Common, Hacking };

        // English name, German name, English name of the skill used with it ("none": not used for tests directly, "": program only)
        private static readonly string[,] programTable = new string[,]
        {
            { "Analyze", "Analyse", "Computer" },
            { "Browse", "Suche", "Data Search" },
            { "Command", "Befehl", "Computer" },
            { "Edit", "Editieren", "Computer" },
            { "Encrypt", "Verschlüsselung", "Electronic Warfare" },
            { "Reality Filter", "Realitätsfilter", "none" },
            { "Scan", "Scan", "Electronic Warfare" },
            { "Armor", "Panzerung", "none" },
            { "Attack", "Angriff", "Cybercombat" },
            { "Biofeedback Filter", "Biofeedback-Filter", "none" },
            { "Black Hammer", "Schwarzer Hammer", "Cybercombat" },
            { "Blackout", "Blackout", "Cybercombat" },
            { "Data Bomb", "Datenbombe", "Software" },
            { "Decrypt", "Entschlüsselung", "Hacking" },
            { "Defuse", "Entschärfen", "Hacking" },
            { "Disarm", "Entwaffnen", "Hacking" },
            { "ECCM", "ECCM", "none" },
            { "Exploit", "Exploit", "Hacking" },
            { "Medic", "Medic", "Computer" },
            { "Nuke", "Nuke", "Cybercombat" },
            { "Purge", "Säubern", "Computer" },
            { "Sniffer", "Sniffer", "Electronic Warfare" },
            { "Spoof", "Spoof", "Hacking" },
            { "Stealth", "Schleicher", "Hacking" },
            { "Track", "Aufspüren", "Computer" }
        };

        /// <summary> Program names are German: the persona's rules look them up under these names (e.g. "Panzerung", "Angriff"). </summary>
        public static string translateEnglishProgramToLocale(string english)
        {
            // The match is case-insensitive on the English column, so "attack" and "Attack" both
            // give "Angriff".
            for (int i = 0; i < programTable.GetLength(0); i++)
            {
                if (string.Equals(programTable[i, 0], english, StringComparison.OrdinalIgnoreCase))
                    return programTable[i, 1];
            }
            // A name not in the table comes back unchanged, so custom programs keep their own
            // name.
            return english;
        }

        /// <summary> The (localized) name of the skill that is used together with this program in a test,
        /// "none" if the program isn't used for tests directly or "" if the program is rolled on its own. </summary>
        public static string skillUsedWithProgram(MatrixProgram program)
        {
            for (int i = 0; i < programTable.GetLength(0); i++)
            {
                // Both columns are checked, so a program stored under either its English or its
                // German name is found.
                if (string.Equals(programTable[i, 0], program.Name, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(programTable[i, 1], program.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // "none" is passed through untranslated, so callers can compare against the
                    // literal.
                    if (programTable[i, 2] == "none")
                        return "none";
                    return Skill.translateEnglishSkillToLocale(programTable[i, 2]);
                }
            }
            // Every table row has a skill or "none" in its third column, so "" is returned only
            // for names the table doesn't know.
            return "";
        }

        public MatrixProgram(ProgramType type, string name, int rank)
        {
            m_type = type;
            m_name = name;
            m_rank = rank;
            // The flag is set directly, so a new program starts inactive without raising OnChange.
            m_active = false;
        }

        public event MatrixProgramChanged OnChange;

        public string Name
        {
            get { return m_name; }
        }

        public int Rank
        {
            get { return m_rank; }
        }

        public bool IsActive
        {
            get { return m_active; }
            set
            {
                // Setting the same value again raises nothing, so listeners only see real toggles.
                if (m_active != value)
                {
                    m_active = value;
                    if (OnChange != null)
                        OnChange(this);
                }
            }
        }

        public override string ToString()
        {
            // For example, name "Angriff" and rank 4 give "Angriff-4".
            return String.Format("{0}-{1}", m_name, m_rank);
        }

        /// <summary> Writes &lt;Program Name=".." Active="true"&gt;&lt;Type/&gt;&lt;Rank/&gt;&lt;/Program&gt; </summary>
        public void exportToXML(XmlTextWriter writer, string ns)
        {
            writer.WriteStartElement("Program", ns);
            writer.WriteAttributeString("Name", m_name);
            // The Active attribute is written only when true; importFromXML reads its absence as
            // inactive.
            if (m_active)
                writer.WriteAttributeString("Active", "true");
            writer.WriteElementString("Type", ns, m_type.ToString());
            writer.WriteElementString("Rank", ns, m_rank.ToString());
            writer.WriteEndElement(); // Program
        }

        public static MatrixProgram importFromXML(XmlNode programNode)
        {
            // A missing Name attribute makes the indexer return null, and this access throws.
            string name = programNode.Attributes["Name"].InnerText;
            // Defaults used when the Type or Rank child is absent.
            ProgramType type = ProgramType.Common;
            int rank = 1;
            foreach (XmlNode node in programNode.ChildNodes)
            {
                // Enum.Parse here is case-sensitive and throws on an unknown type; Convert.ToInt32
                // throws on non-numeric rank text.
                if (node.Name == "Type")
                    type = (ProgramType)Enum.Parse(typeof(ProgramType), node.InnerText);
                else if (node.Name == "Rank")
                    rank = Convert.ToInt32(node.InnerText);
            }
            MatrixProgram p = new MatrixProgram(type, name, rank);
            if (programNode.Attributes["Active"] != null)
            {
                // "true" and "1" count as active in any letter case; any other value leaves the
                // program inactive.
                string active = programNode.Attributes["Active"].InnerText.ToLower();
                // OnChange can have no handlers yet on this fresh instance, so activating it here
                // notifies nobody.
                p.IsActive = (active == "true" || active == "1");
            }
            return p;
        }

        private ProgramType m_type;
        private string m_name;
        private int m_rank;
        private bool m_active;
    }
}
