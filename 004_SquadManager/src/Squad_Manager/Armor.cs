/*
 * Models one piece of armor as a name, two base protection values, five modification values and
 * two flags, and raises events when any of them changes. Every constructor funnels into init, so a
 * new armor starts with the given base values, all modifications at zero, and both flags false.
 * The name, flag, ballistic and impact setters raise OnChange, while the five modification setters
 * raise OnModificationChange instead, so listeners can tell base edits from modification edits. A
 * setter fires its event only when the value actually differs, and only after the field is
 * updated, so handlers read the new value from the sender. isEffective sums all seven numbers to
 * decide whether the armor protects at all.
 */
namespace Squad_Manager
{
    public class Armor
    {
        private int m_ballistic;
        private int m_impact;
        private int m_mod_chemical;
        private int m_mod_fire;
        private int m_mod_insulation;
        private int m_mod_nonconductivity;
        private int m_mod_thermal;
        private string m_name;
        private bool m_isAdditive;
        private bool m_isActive;
        /// <summary>
        /// Members carry explicit numbers 0 to 4, so their order in source does not matter to any
        /// code that casts or stores them as integers.
        /// </summary>
        public enum ModificationType
        {
            ThermalDamping = 4,
            Nonconductivity = 3,
            Insulation = 2,
            FireResistance = 1,
            ChemicalProtection = 0,
        }

        /// <summary>
        /// Maps each named member to display text with spaces added. Any other value, such as
        /// (ModificationType)7, falls to the default branch and yields an empty string rather than
        /// throwing.
        /// </summary>
        public static string ModificationTypeToString(Squad_Manager.Armor.ModificationType t)
        {
            string strType;
            switch (t)
            {
                case ModificationType.ChemicalProtection:
                    {
                        strType = "Chemical Protection";
                        break;
                    }
                case ModificationType.FireResistance:
                    {
                        strType = "Fire Resistance";
                        break;
                    }
                case ModificationType.Insulation:
                    {
                        strType = "Insulation";
                        break;
                    }
                case ModificationType.Nonconductivity:
                    {
                        strType = "Nonconductivity";
                        break;
                    }
                case ModificationType.ThermalDamping:
                    {
                        strType = "Thermal Damping";
                        break;
                    }
                default:
                    {
                        strType = "";
                        break;
                    }
            }
            return strType;
        }

        /// <summary>
        /// Raised by the Name, IsAdditive, IsActive, Ballistic and Impact setters, never by the
        /// modification setters.
        /// </summary>
        public event Squad_Manager.Armor.ArmorChangedHandler OnChange;
        /// <summary>
        /// Handlers get only the armor itself, not the old value, so a listener that needs the
        /// previous state must keep its own copy.
        /// </summary>
        public delegate void ArmorChangedHandler(Squad_Manager.Armor sender);
        /// <summary>
        /// Raised only by the ChemicalProtection, FireResistance, Insulation, Nonconductivity and
        /// ThermalDamping setters. A listener attached only to OnChange will not see modification
        /// edits.
        /// </summary>
        public event Squad_Manager.Armor.ArmorChangedHandler OnModificationChange;
        /// <summary>
        /// Field setup lives in init, so the shorter constructors chain here and share one
        /// initialization path.
        /// </summary>
        public Armor(string name, int ballistic, int impact)
            : base()
        {
            this.init(name, ballistic, impact);
            return;
        }

        public Armor(string name)
            : this(name, 0, 0)
        {
            return;
        }

        /// <summary>
        /// The default armor has an empty name and zero base values, which makes isEffective false
        /// until some value is set.
        /// </summary>
        public Armor()
            : this("", 0, 0)
        {
            return;
        }

        /// <summary>
        /// Adds the base and modification values and tests the total against zero. For example,
        /// ballistic 0, impact 0 and fire 3 give 3, so the armor counts as effective. Negative
        /// values can cancel positive ones: ballistic 5 with chemical -5 totals 0 and returns
        /// false.
        /// </summary>
        public bool isEffective()
        {
            int totalArmor = this.m_ballistic + this.m_impact;
            totalArmor = totalArmor + (this.m_mod_chemical + this.m_mod_fire + this.m_mod_insulation + this.m_mod_nonconductivity + this.m_mod_thermal);
            return totalArmor > 0;
        }

        public string Name
        {
            get {
                return this.m_name;
            }
            set {
                // String != compares contents, so assigning an equal name raises nothing. Null and
                // the empty string count as different values.
                Squad_Manager.Armor.ArmorChangedHandler handler = null;
                if (this.m_name != value)
                {
                    this.m_name = value;
                    // The handler is copied into a local before the null check, so a listener
                    // unsubscribing between the check and the call cannot leave a null delegate to
                    // invoke.
                    handler = this.OnChange;
                    if (handler != null)
                    {
                        handler.Invoke(this);
                    }
                }
                this.m_name = value;
                return;
            }
        }

        public bool IsAdditive
        {
            get {
                return this.m_isAdditive;
            }
            set {
                // Same pattern as Name: the field is written first, then OnChange is raised only
                // when the flag actually flips.
                Squad_Manager.Armor.ArmorChangedHandler handler = null;
                if (this.m_isAdditive != value)
                {
                    this.m_isAdditive = value;
                    handler = this.OnChange;
                    if (handler != null)
                    {
                        handler.Invoke(this);
                    }
                }
                this.m_isAdditive = value;
                return;
            }
        }

        public bool IsActive
        {
            get
            {
                return this.m_isActive;
            }
            set
            {
                // Toggling IsActive raises OnChange, so listeners refresh on activation as well as
                // on stat changes.
                Squad_Manager.Armor.ArmorChangedHandler handler = null;
                if (this.m_isActive != value)
                {
                    this.m_isActive = value;
                    handler = this.OnChange;
                    if (handler != null)
                    {
                        handler.Invoke(this);
                    }
                }
                this.m_isActive = value;
                return;
            }
        }

        public int Ballistic
        {
            get {
                return this.m_ballistic;
            }
            set {
                // Setting Ballistic to the value it already holds, for example 10 when it is 10,
                // changes nothing and raises no event.
                Squad_Manager.Armor.ArmorChangedHandler handler = null;
                if (this.m_ballistic != value)
                {
                    this.m_ballistic = value;
                    handler = this.OnChange;
                    if (handler != null)
                    {
                        handler.Invoke(this);
                    }
                }
                this.m_ballistic = value;
                return;
            }
        }

        public int Impact
        {
            get {
                return this.m_impact;
            }
            set {
                // The Impact setter raises OnChange in the same way as Ballistic.
                Squad_Manager.Armor.ArmorChangedHandler handler = null;
                if (this.m_impact != value)
                {
                    this.m_impact = value;
                    handler = this.OnChange;
                    if (handler != null)
                    {
                        handler.Invoke(this);
                    }
                }
                this.m_impact = value;
                return;
            }
        }

        public int ChemicalProtection
        {
            get {
                return this.m_mod_chemical;
            }
            set {
                // This setter and the other four modification setters use OnModificationChange
                // instead of OnChange; otherwise they follow the same compare, store and raise
                // sequence.
                Squad_Manager.Armor.ArmorChangedHandler handler = null;
                if (this.m_mod_chemical != value)
                {
                    this.m_mod_chemical = value;
                    handler = this.OnModificationChange;
                    if (handler != null)
                    {
                        handler.Invoke(this);
                    }
                }
                this.m_mod_chemical = value;
                return;
            }
        }

        public int FireResistance
        {
            get {
                return this.m_mod_fire;
            }
            set {
                Squad_Manager.Armor.ArmorChangedHandler handler = null;
                if (this.m_mod_fire != value)
                {
                    this.m_mod_fire = value;
                    handler = this.OnModificationChange;
                    if (handler != null)
                    {
                        handler.Invoke(this);
                    }
                }
                this.m_mod_fire = value;
                return;
            }
        }

        public int Insulation
        {
            get {
                return this.m_mod_insulation;
            }
            set {
                Squad_Manager.Armor.ArmorChangedHandler handler = null;
                if (this.m_mod_insulation != value)
                {
                    this.m_mod_insulation = value;
                    handler = this.OnModificationChange;
                    if (handler != null)
                    {
                        handler.Invoke(this);
                    }
                }
                this.m_mod_insulation = value;
                return;
            }
        }

        public int Nonconductivity
        {
            get {
                return this.m_mod_nonconductivity;
            }
            set {
                Squad_Manager.Armor.ArmorChangedHandler handler = null;
                if (this.m_mod_nonconductivity != value)
                {
                    this.m_mod_nonconductivity = value;
                    handler = this.OnModificationChange;
                    if (handler != null)
                    {
                        handler.Invoke(this);
                    }
                }
                this.m_mod_nonconductivity = value;
                return;
            }
        }

        public int ThermalDamping
        {
            get {
                return this.m_mod_thermal;
            }
            set {
                Squad_Manager.Armor.ArmorChangedHandler handler = null;
                if (this.m_mod_thermal != value)
                {
                    this.m_mod_thermal = value;
                    handler = this.OnModificationChange;
                    if (handler != null)
                    {
                        handler.Invoke(this);
                    }
                }
                this.m_mod_thermal = value;
                return;
            }
        }

        /// <summary>
        /// Writes the backing fields directly instead of going through the properties, so
        /// construction raises neither event. No subscribers could exist yet in any case. The name
        /// is stored exactly as given, including null.
        /// </summary>
        private void init(string name, int bal, int imp)
        {
            this.m_isActive = false;
            this.m_isAdditive = false;
            this.m_name = name;
            this.m_ballistic = bal;
            this.m_impact = imp;
            this.m_mod_thermal = 0;
            this.m_mod_nonconductivity = 0;
            this.m_mod_insulation = 0;
            this.m_mod_fire = 0;
            this.m_mod_chemical = 0;
            return;
        }
    }
}
