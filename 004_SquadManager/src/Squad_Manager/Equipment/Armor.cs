/*
 * Models one armor item: its ballistic and impact ratings, four flags, a free-text comment and
 * five modification values. Setters for the name, flags and ratings raise OnChange, while setters
 * for the five modification values raise OnModificationChange, so listeners can tell the two kinds
 * of edit apart. ToString builds a one-line label from the ratings and modifications.
 * freeModPoints works out how much modification budget remains, and isEffective reports whether
 * the ratings and modifications add up to anything.
 */
using System;

namespace Squad_Manager.Equipment
{
    public class Armor
    {
        public delegate void ArmorChangedHandler(Armor sender);
        public event ArmorChangedHandler OnChange;
        public event ArmorChangedHandler OnModificationChange;

        #region FIELDS
        string m_name, m_comment;
        int m_ballistic, m_impact;
        int m_mod_chemical, m_mod_fire, m_mod_insulation, m_mod_nonconductivity, m_mod_thermal;
        bool m_isAdditive, m_isActive, m_isFormFitting, m_isTailorMade;
        #endregion

        #region CONSTRUCTOR
        public Armor() { init("", 0, 0); }
        public Armor(string name) { init(name, 0, 0); }
        public Armor(string name, int ballistic, int impact) { init(name, ballistic, impact); }
        #endregion

        #region PUBLIC FUNCTIONS
        public enum ModificationType : byte { ChemicalProtection, FireResistance, Insulation, Nonconductivity, ThermalDamping };
        /// <summary>
        /// Wraps one enum value so that ToString returns the message text from
        /// ModificationTypeToString rather than the enum member name.
        /// </summary>
        public class ModificationTypeHelper
        {
            public Armor.ModificationType t;
            public ModificationTypeHelper(Armor.ModificationType _t) { t = _t; }
            public override string ToString() { return Armor.ModificationTypeToString(t); }
        }


        public override string ToString()
        {
            string mod = "";

            // A single category equals this total only when the other four sum to zero. For
            // example, chemical 3 and the rest 0 gives " + " followed by the ChemicalProtection
            // text and " 3". Chemical 2 with fire 1 falls through to the generic PlusModifications
            // text.
            int mod_all = m_mod_chemical + m_mod_fire + m_mod_insulation + m_mod_nonconductivity + m_mod_thermal;
            if (m_mod_chemical > 0 && m_mod_chemical == mod_all) mod = String.Format(" + {0} {1}", Squad_Manager.UI.Messages.ChemicalProtection, m_mod_chemical);
            else if (m_mod_fire > 0 && m_mod_fire == mod_all) mod = String.Format(" + {0} {1}", Squad_Manager.UI.Messages.FireResistance, m_mod_fire);
            else if (m_mod_insulation > 0 && m_mod_insulation == mod_all) mod = String.Format(" + {0} {1}", Squad_Manager.UI.Messages.Insulation, m_mod_insulation);
            else if (m_mod_nonconductivity > 0 && m_mod_nonconductivity == mod_all) mod = String.Format(" + {0} {1}", Squad_Manager.UI.Messages.Nonconductivity, m_mod_nonconductivity);
            else if (m_mod_thermal > 0 && m_mod_thermal == mod_all) mod = String.Format(" + {0} {1}", Squad_Manager.UI.Messages.ThermalDamping, m_mod_thermal);
            else if (mod_all > 0) mod = Squad_Manager.UI.Messages.PlusModifications;

            // Argument {3} puts "+" before both ratings when the armor is additive. For example,
            // "Vest" with 4/2, additive and no modifications, gives "Vest (+4/+2)".
            return String.Format("{0} ({3}{1}/{3}{2}){4}", Name, Ballistic, Impact, IsAdditive? "+":"", mod);
        }

        public static string ModificationTypeToString(ModificationType t)
        {
            switch (t)
            {
                case ModificationType.ChemicalProtection:
                    return Squad_Manager.UI.Messages.ChemicalProtection;
                case ModificationType.FireResistance:
                    return Squad_Manager.UI.Messages.FireResistance;
                case ModificationType.Insulation:
                    return Squad_Manager.UI.Messages.Insulation;
                case ModificationType.Nonconductivity:
                    return Squad_Manager.UI.Messages.Nonconductivity;
                case ModificationType.ThermalDamping:
                    return Squad_Manager.UI.Messages.ThermalDamping;
                // Reached only by values cast into the enum outside its five named members.
                default:
                    return "";
            }
        }

        /// <summary>
        /// True when all ratings and modifications together add up to more than zero. For example,
        /// 0/0 armor with fire 1 counts as effective.
        /// </summary>
        public bool isEffective()
        {
            int mods = 0;
            mods += m_ballistic + m_impact;
            mods += m_mod_chemical + m_mod_fire + m_mod_insulation + m_mod_nonconductivity + m_mod_thermal;
            return (mods > 0);
        }

        public int freeModPoints()
        {
            // The budget is the larger of 6 and 1.5 times the higher rating, rounded down.
            // Ballistic 5 and impact 3 give floor(7.5) = 7, and 2 fire points then leave 5. A
            // highest rating of 3 gives 4, so the minimum of 6 applies. The result goes negative
            // when modifications exceed the budget.
            int ret = Math.Max((int)6, (int)Math.Floor(Math.Max(m_ballistic, m_impact) * 1.5));
            return ret - (m_mod_chemical + m_mod_fire + m_mod_insulation + m_mod_nonconductivity + m_mod_thermal);
        }
        #endregion
        #region PUBLIC PROPERTIES
        /// <summary>
        /// Each setter stores the value before raising OnChange, so handlers read the new state.
        /// The event fires even when the value is unchanged.
        /// </summary>
        public string Name { get { return m_name; } set { m_name = value; if (OnChange != null) OnChange(this); } }
        /// <summary>
        /// Changing the comment raises no event.
        /// </summary>
        public string Comment { get { return m_comment; } set { m_comment = value; } }
        public bool IsAdditive { get { return m_isAdditive; } set { m_isAdditive = value; if (OnChange != null) OnChange(this); } }
        public bool IsActive { get { return m_isActive; } set { m_isActive = value; if (OnChange != null) OnChange(this); } }
        public bool IsFormFitting { get { return m_isFormFitting; } set { m_isFormFitting = value; if (OnChange != null) OnChange(this); } }
        public bool IsTailorMade { get { return m_isTailorMade; } set { m_isTailorMade = value; if (OnChange != null) OnChange(this); } }

        public int Ballistic { get { return m_ballistic; } set { m_ballistic = value; if (OnChange != null) OnChange(this); } }
        public int Impact { get { return m_impact; } set { m_impact = value; if (OnChange != null) OnChange(this); } }

        /// <summary>
        /// Modification setters raise only OnModificationChange, never OnChange.
        /// </summary>
        public int ChemicalProtection { get { return m_mod_chemical; } set { m_mod_chemical = value; if (OnModificationChange != null) OnModificationChange(this); } }
        public int FireResistance { get { return m_mod_fire; } set { m_mod_fire = value; if (OnModificationChange != null) OnModificationChange(this); } }
        public int Insulation { get { return m_mod_insulation; } set { m_mod_insulation = value; if (OnModificationChange != null) OnModificationChange(this); } }
        public int Nonconductivity { get { return m_mod_nonconductivity; } set { m_mod_nonconductivity = value; if (OnModificationChange != null) OnModificationChange(this); } }
        public int ThermalDamping { get { return m_mod_thermal; } set { m_mod_thermal = value; if (OnModificationChange != null) OnModificationChange(this); } }

        #endregion
        #region PRIVATE FUNCTIONS
        /// <summary>
        /// Shared by all three constructors. It writes the fields directly, so no event is raised
        /// during construction. The comment, IsFormFitting and IsTailorMade are not set here and
        /// keep their default values.
        /// </summary>
        private void init(string name, int bal, int imp)
        {
            m_name = name;
            m_ballistic = bal;
            m_impact = imp;
            m_isAdditive = m_isActive = false;
            m_mod_chemical = m_mod_fire = m_mod_insulation = m_mod_nonconductivity = m_mod_thermal = 0;
        }
        #endregion
    }
}
