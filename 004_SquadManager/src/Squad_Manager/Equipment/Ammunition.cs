using System;
using System.Collections.Generic;

namespace Squad_Manager.Equipment
{
    /// <summary>
    /// A stack of ammunition of one caliber. The weapons loaded with it share its amount:
    /// every round they shoot is taken from this stack.
    /// </summary>
    public class Ammunition
    {
        private string m_name;
        private Weapon.WeaponType m_caliber;
        private int m_amount;
        private int m_dvMod;
        private int m_apMod;
        private Weapon.DamageType m_damageType;
        private List<Weapon> m_weapons = new List<Weapon>();

        public event AmmunitionChangedEventHandler OnAmountChanged;

        public Ammunition(string name, Weapon.WeaponType caliber, int amount)
            : this(name, caliber, amount, 0, 0, Weapon.DamageType.Bullets)
        {
        }

        public Ammunition(string name, Weapon.WeaponType caliber, int amount, int dvMod, int apMod, Weapon.DamageType damageType)
        {
            m_name = name;
            m_caliber = caliber;
            m_amount = Math.Max(0, amount);
            m_dvMod = dvMod;
            m_apMod = apMod;
            m_damageType = damageType;
        }

        public string Name { get { return m_name; } }
        public Weapon.WeaponType Caliber { get { return m_caliber; } }
        public int DvMod { get { return m_dvMod; } }
        public int ApMod { get { return m_apMod; } }
        public Weapon.DamageType DamageType { get { return m_damageType; } }

        /// <summary>If set, DvMod replaces the weapon's DV instead of modifying it.</summary>
        public bool DvIsFixed { get; set; }

        /// <summary>null: the weapon's damage stays; true: physical; false: stun.</summary>
        public bool? ChangedPhysicalDamage { get; set; }

        public bool ChangesPhysical { get { return ChangedPhysicalDamage.HasValue; } }

        public string Comment { get; set; }

        /// <summary>
        /// Rounds left in the stack, those loaded in the weapons included.
        /// A weapon can't hold more rounds than the stack has left.
        /// </summary>
        public int Amount
        {
            get { return m_amount; }
            set
            {
                int newAmount = Math.Max(0, value);
                if (newAmount == m_amount)
                    return;
                m_amount = newAmount;
                foreach (Weapon w in getAllWeaponsUsingThis())
                {
                    if (w.RemainingAmmo > m_amount && !w.setRemainingAmmo(m_amount))
                    {
                        // stack is empty: empty the weapon, keep it loaded with this ammunition
                        w.useNoAmmo();
                        w.useAmmo(this);
                    }
                }
                if (OnAmountChanged != null)
                    OnAmountChanged(this, m_amount);
            }
        }

        public void addWeaponUsingThis(Weapon w)
        {
            if (w != null && !m_weapons.Contains(w))
                m_weapons.Add(w);
        }

        public void removeWeaponUsingThis(Weapon w)
        {
            m_weapons.Remove(w);
        }

        /// <summary>A copy of the list, so the weapons can be unloaded while walking it.</summary>
        public List<Weapon> getAllWeaponsUsingThis()
        {
            return new List<Weapon>(m_weapons);
        }

        public override string ToString()
        {
            string caliber = Weapon.nameFromTypeLocale(m_caliber);
            string dv = DvIsFixed ? m_dvMod.ToString() : String.Format("{0:+0;-0;+0}", m_dvMod);
            return String.Format("{0} ({1}) x{2} [DV {3}, PB {4:+0;-0;+0}]", m_name, caliber, m_amount, dv, m_apMod);
        }
    }
}
