/*
 * Models character attributes and the shared base of every combatant the squad tracker follows.
 * Attribute keeps a natural value capped by a natural maximum, and an augmented value capped at
 * one and a half times that maximum. It drops out-of-range writes and reports accepted ones
 * through OnValueChanged. It also maps each attribute kind to localized or English text, and has a
 * static cursor for walking the kinds in order. Actor holds a name, a portrait, an initiative
 * score and the passes left, plus identity and plugin data, and reports changes to listeners with
 * its manager as the sender. Subclasses define damage and the rules for acting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace Squad_Manager.Actors
{
    public class Attribute
    {
        /// <summary>
        /// The values run without gaps from 0x00 to 0x0D, which is what lets nextIterator step
        /// through them by adding one to the byte.
        /// </summary>
        public enum Type : byte{BOD=0x00,AGI=0x01,REA=0x02,STR=0x03,CHA=0x04,INT=0x05,LOG=0x06,WIL=0x07,EDG=0x08,INI=0x09,PASS=0x0A,MAG=0x0B,RES=0x0C, ESS_ROUND=0x0D};

        /// <summary>
        /// Returns the name in the current UI culture from the Messages resources. Any value
        /// outside the named members gives "???", such as the one produced by stepping the iterator
        /// past ESS_ROUND.
        /// </summary>
        public static string attrToName(Type t)
        {
            switch (t)
            {
                case Type.BOD:
                    return UI.Messages.Body;
                case Type.AGI:
                    return UI.Messages.Agility;
                case Type.REA:
                    return UI.Messages.Reaction;
                case Type.STR:
                    return UI.Messages.Strength;
                case Type.CHA:
                    return UI.Messages.Charisma;
                case Type.INT:
                    return UI.Messages.Intuition;
                case Type.LOG:
                    return UI.Messages.Logic;
                case Type.WIL:
                    return UI.Messages.Willpower;
                case Type.EDG:
                    return UI.Messages.Edge;
                case Type.INI:
                    return UI.Messages.Initiative;
                case Type.PASS:
                    return UI.Messages.Passes;
                case Type.MAG:
                    return UI.Messages.Magic;
                case Type.RES:
                    return UI.Messages.Resonance;
                case Type.ESS_ROUND:
                    return UI.Messages.EssenceRounded;
                default:
                    return "???";
            }
        }

        /// <summary>
        /// Same mapping as attrToName, but to short labels. PASS reads the PassesShort resource and
        /// ESS_ROUND reads EssenceAbbr, so these two keys do not follow the pattern of the others.
        /// </summary>
        public static string attrToAbbr(Type t)
        {
            switch (t)
            {
                case Type.BOD:
                    return UI.Messages.BodyAbbr;
                case Type.AGI:
                    return UI.Messages.AgilityAbbr;
                case Type.REA:
                    return UI.Messages.ReactionAbbr;
                case Type.STR:
                    return UI.Messages.StrengthAbbr;
                case Type.CHA:
                    return UI.Messages.CharismaAbbr;
                case Type.INT:
                    return UI.Messages.IntuitionAbbr;
                case Type.LOG:
                    return UI.Messages.LogicAbbr;
                case Type.WIL:
                    return UI.Messages.WillpowerAbbr;
                case Type.EDG:
                    return UI.Messages.EdgeAbbr;
                case Type.INI:
                    return UI.Messages.InitiativeAbbr;
                case Type.PASS:
                    return UI.Messages.PassesShort;
                case Type.MAG:
                    return UI.Messages.MagicAbbr;
                case Type.RES:
                    return UI.Messages.ResonanceAbbr;
                case Type.ESS_ROUND:
                    return UI.Messages.EssenceAbbr;
                default:
                    return "???";
            }
        }

        /// <summary>
        /// Looks the resources up with an explicit "en" culture, so the result stays English
        /// whatever the current UI culture is. Each string key must match a Messages resource name
        /// exactly, because ResourceManager.GetString returns null for an unknown key.
        /// </summary>
        public static string attrToNameEnglish(Type t)
        {
            System.Globalization.CultureInfo c = new System.Globalization.CultureInfo("en");
            switch (t)
            {
                case Type.BOD:
                    return UI.Messages.ResourceManager.GetString("Body", c);
                case Type.AGI:
                    return UI.Messages.ResourceManager.GetString("Agility", c);
                case Type.REA:
                    return UI.Messages.ResourceManager.GetString("Reaction", c);
                case Type.STR:
                    return UI.Messages.ResourceManager.GetString("Strength", c);
                case Type.CHA:
                    return UI.Messages.ResourceManager.GetString("Charisma", c);
                case Type.INT:
                    return UI.Messages.ResourceManager.GetString("Intuition", c);
                case Type.LOG:
                    return UI.Messages.ResourceManager.GetString("Logic", c);
                case Type.WIL:
                    return UI.Messages.ResourceManager.GetString("Willpower", c);
                case Type.EDG:
                    return UI.Messages.ResourceManager.GetString("Edge", c);
                case Type.INI:
                    return UI.Messages.ResourceManager.GetString("Initiative", c);
                case Type.PASS:
                    return UI.Messages.ResourceManager.GetString("Passes", c);
                case Type.MAG:
                    return UI.Messages.ResourceManager.GetString("Magic", c);
                case Type.RES:
                    return UI.Messages.ResourceManager.GetString("Resonance", c);
                case Type.ESS_ROUND:
                    return UI.Messages.ResourceManager.GetString("EssenceRounded", c);
                default:
                    return "???";
            }
        }

        /// <summary>
        /// Gives the localized full name of the kind, not the attribute's value.
        /// </summary>
        public override string ToString()
        {
            return attrToName(m_type);
        }

        /// <summary>
        /// The cursor is static, so every caller shares it, and two walks that interleave will
        /// disturb each other.
        /// </summary>
        public static Type resetIterator()
        {
            iterator = Type.BOD;
            return iterator;
        }

        /// <summary>
        /// Adds one with no upper bound, so callers must stop at the last kind themselves. Example:
        /// after resetIterator gives BOD, the thirteenth call returns ESS_ROUND (0x0D), and the
        /// next returns 0x0E, which names no member.
        /// </summary>
        public static Type nextIterator()
        {
            iterator = (Type)((byte)iterator + 1);
            return iterator;
        }

        /// <summary>
        /// Stores the values as given, without the range checks of the setters and without raising
        /// OnValueChanged.
        /// </summary>
        public Attribute(int natMax, int natVal, int augVal, Type t)
        {
            naturalMax = natMax;
            naturalValue = natVal;
            augmentedValue = augVal;
            m_type = t;
        }

        /// <summary>
        /// Drops a write silently if it is zero or negative, above naturalMax, or equal to the
        /// current value. An accepted write raises OnValueChanged with both the natural and the
        /// augmented value.
        /// </summary>
        public int NaturalValue
        {
            get { return naturalValue; }
            set {
                if (value > 0 &&
                    value <= naturalMax &&
                    value != naturalValue)
                {
                    naturalValue = value;
                    if (OnValueChanged != null)
                        OnValueChanged(this, naturalValue, augmentedValue);
                }
            }
        }
        
        /// <summary>
        /// Reads and writes the augmented value, accepting 1 up to AugmentedMax; with naturalMax 4
        /// that range is 1 to 6. A rejected write leaves the value unchanged and raises nothing.
        /// </summary>
        public int Value
        {
            get { return augmentedValue; }
            set {
                if (value > 0 &&
                    value <= AugmentedMax &&
                    value != augmentedValue)
                {
                    augmentedValue = value;
                    if (OnValueChanged != null)
                        OnValueChanged(this, naturalValue, augmentedValue);
                }
            }
        }
        
        /// <summary>
        /// After storing the new maximum, clamps the augmented value first, against the recomputed
        /// AugmentedMax, and then the natural value. Each clamp goes through a checked setter and
        /// so raises OnValueChanged. Example: lowering the maximum from 6 to 4, with natural 5 and
        /// augmented 9, ends with augmented 6 and natural 4, after two events.
        /// </summary>
        public int NaturalMax
        {
            get { return naturalMax; }
            set {
                naturalMax = value;
                if (augmentedValue > AugmentedMax)
                    setAugmentedValue(AugmentedMax);
                if (naturalValue > naturalMax)
                    setNaturalValue(naturalMax);
            }
        }
    
        /// <summary>
        /// Floor of 1.5 times naturalMax: 5 gives 7.5, floored to 7, and 4 gives exactly 6.
        /// </summary>
        public int AugmentedMax
        {
            get { return (int)Math.Floor((double)(naturalMax * 1.5)); }
        }

        /// <summary>
        /// Reassigning the kind raises no event.
        /// </summary>
        public Type t
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// Method form of the NaturalValue setter with the same checks; the NaturalMax clamping
        /// calls it.
        /// </summary>
        public void setNaturalValue(int value)
        {
            if (value > 0 &&
                    value <= naturalMax &&
                    value != naturalValue)
            {
                naturalValue = value;
                if (OnValueChanged != null)
                    OnValueChanged(this, naturalValue, augmentedValue);
            }
        }

        public void setAugmentedValue(int value)
        {
            if (value > 0 &&
                    value <= AugmentedMax &&
                    value != augmentedValue)
            {
                augmentedValue = value;
                if (OnValueChanged != null)
                    OnValueChanged(this, naturalValue, augmentedValue);
            }
        }

        /// <summary>
        /// Repeats the NaturalMax setter step for step, including the order of the two clamps.
        /// </summary>
        public void setNaturalMax(int value)
        {
            naturalMax = value;
            if (augmentedValue > AugmentedMax)
                setAugmentedValue(AugmentedMax);
            if (naturalValue > naturalMax)
                setNaturalValue(naturalMax);
        }

        /// <summary>
        /// Listeners receive the attribute and its natural and augmented values after an accepted
        /// change.
        /// </summary>
        public event AttributeValueChangedEventHandler OnValueChanged;

        private int naturalMax;
        private int naturalValue;
        private int augmentedValue;
        private Type m_type;

        /// <summary>
        /// Cursor shared by resetIterator and nextIterator; it starts at BOD, the enum's default
        /// value of zero.
        /// </summary>
        private static Type iterator;
    }

    /// <summary>
    /// Base for combatants: it stores the name, portrait and initiative state and raises their
    /// events. Subclasses decide whether the actor can act and how damage affects it.
    /// </summary>
    public abstract class Actor
    {
        public String Name
        {
            get { return m_actorName; }
            // Stores the new name before raising events, so handlers that read Name see the new
            // value. Assigning an equal string raises nothing; a real change raises OnNameChange
            // and then OnChange.
            set {
                bool needsUpdate = false;
                if (m_actorName != value)
                    needsUpdate = true;
                m_actorName = value;
                if (needsUpdate)
                    InvokeOnNameChange(value);
            }
        }

        /// <summary>
        /// Passed as the sender of every Actor event instead of the actor itself, so handlers
        /// receive null if it has not been assigned.
        /// </summary>
        public ActorManager m_manager;

        public event ActorWasChangedEventHandler OnChange;
        public event ActorDamageRatioChangedEventHandler OnDamageRatioChange;
        public event ActorInitiativeChangedEventHandler OnInitiativeChange;
        public event ActorPortraitChangedEventHandler OnPortraitChange;
        public event ActorNameChangedEventHandler OnNameChange;

        protected void InvokeOnChange()
        {
            if (OnChange != null)
                OnChange(m_manager);
        }

        protected void InvokeOnDamageRatioChange(float newRatio)
        {
            if (OnDamageRatioChange != null)
                OnDamageRatioChange(m_manager, newRatio);
        }

        protected void InvokeOnInitiativeChange(int initiative, int passes)
        {
            if (OnInitiativeChange != null)
                OnInitiativeChange(m_manager, initiative, passes);
        }

        protected void InvokeOnPortraitChange(Image newPortrait)
        {
            if (OnPortraitChange != null)
                OnPortraitChange(m_manager, newPortrait);
            InvokeOnChange(); //then, since changing the portrait means the portrait needs to be saved, we signal that a change occured
        }

        protected void InvokeOnNameChange(String newName)
        {
            if (OnNameChange != null)
                OnNameChange(m_manager, newName);
            InvokeOnChange(); //then, since changing the name means the actor needs to be saved, we signal that a change occured
        }

        /// <summary>
        /// Each actor gets a fresh Guid. The portrait, its file name and SignatureColor start
        /// empty, and no events are raised.
        /// </summary>
        public Actor(String name)
        {
            m_actorName = name;
            m_portraitFilename = null;
            m_portrait = null;

            Guid = Guid.NewGuid();
            SignatureColor = null;
        }

        public virtual Image getPortrait()
        {
            return m_portrait;
        }

        /// <summary>
        /// Raises OnPortraitChange and then OnChange on every call, even when the same image is
        /// passed again.
        /// </summary>
        public virtual void setPortrait(Image p)
        {
            m_portrait = p;
            InvokeOnPortraitChange(p);
        }

        public String getPortraitFilename()
        {
            return m_portraitFilename;
        }

        /// <summary>
        /// Only records the file name; unlike setPortrait, it raises no event.
        /// </summary>
        public void setPortraitFilename(String fn)
        {
            m_portraitFilename = fn;
        }

        /// <summary>
        /// Uses up one pass, never going below zero. Example: after setCurrentIniAndPasses(12, 2),
        /// one call leaves 1 pass and hasFurtherActionsThisTurn is true. A second call leaves 0 and
        /// it turns false, and any further calls keep 0.
        /// </summary>
        public void startNextPass()
        {
            m_remainingPasses--;
            if (m_remainingPasses < 0)
                m_remainingPasses = 0;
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
        /// Changes the score silently; only setCurrentIniAndPasses raises OnInitiativeChange.
        /// </summary>
        public void setCurrentIni(int ini)
        {
            m_currentIni = ini;
        }

        public void setCurrentIniAndPasses(int ini, int passes)
        {
            m_currentIni = ini;
            m_remainingPasses = passes;
            InvokeOnInitiativeChange(m_currentIni, m_remainingPasses);
        }

        //End of the basics

        public abstract void startNewCombatTurn();
        public abstract bool canAct();
        public abstract int getTotalModifiers();
        public abstract int getDamageModifier();
        public abstract float getDamageRatio();


        //Plugin...

        public Guid Guid;

        /// <summary>
        /// Null means no color has been chosen, which is how the constructor leaves it.
        /// </summary>
        public System.Nullable<System.Drawing.Color> SignatureColor;

        /// <summary>
        /// Free-form string pairs for each actor, empty for a new actor.
        /// </summary>
        public Dictionary<string, string> Tags = new Dictionary<string, string>();

        /// <summary>
        /// The base returns the empty string; subclasses override it to name their kind.
        /// </summary>
        public virtual string TypeName
        {
            get { return ""; }
        }


        private String m_actorName;
        private String m_portraitFilename;
        private Image m_portrait;

        private int m_currentIni;
        /// <summary>
        /// startNextPass keeps this at zero or above, but setCurrentIniAndPasses stores whatever
        /// count it is given.
        /// </summary>
        private int m_remainingPasses;
    }
}
