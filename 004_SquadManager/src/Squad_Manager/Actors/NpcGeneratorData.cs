/*
 * Holds the settings used to generate an NPC and keeps them consistent by chaining property
 * setters. Setting Rating validates it and then either applies fixed presets for bystanders and
 * prime runners or picks a random context, picks additionals and computes the attribute and skill
 * parameters from the rating. Setting Context trims the additionals and picks a focus. Setting
 * Focus removes the additional that matches it. Setting AttributeMean rewrites SkillMean. Each
 * setter raises its event only when the value really changes, and the allowed... helpers decide
 * which choices fit the current rating, context and focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Squad_Manager.General;
using Squad_Manager.UI;

namespace Squad_Manager.Actors
{
    public class NpcGeneratorData
    {
        public delegate void RatingChangedHandler(NpcGeneratorData sender, int newRating);
        public delegate void ContextChangedHandler(NpcGeneratorData sender, ContextType newContext);
        public delegate void FocusChangedHandler(NpcGeneratorData sender, FocusType newContext);
        public delegate void AdditionalsChangedHandler(NpcGeneratorData sender, AdditionalsType newContext);
        public delegate void AttributesChangedHandler(NpcGeneratorData sender, int attributeMean, int attributeVariance);
        public delegate void SkillsChangedHandler(NpcGeneratorData sender, int skillCound, int skillMean, int skillVariance);

        /// <summary>
        /// Valid ratings run from 0 to RatingPrimeRunner. The two top values skip the random rules
        /// and use fixed presets instead.
        /// </summary>
        public const int RatingBystander = 7;
        public const int RatingPrimeRunner = 8;

        public event RatingChangedHandler RatingChanged;
        public event ContextChangedHandler ContextChanged;
        public event FocusChangedHandler FocusChanged;
        public event AdditionalsChangedHandler AdditionalsChanged;
        public event AttributesChangedHandler AttributesChanged;
        public event SkillsChangedHandler SkillsChanged;

        /// <summary>
        /// The order of the members matters. Other methods compare contexts with &lt;, &gt;=
        /// Critter and &gt;= Mischief, so Matrix and Magic count as non-critter contexts, and
        /// reordering the members changes which focuses and additionals are allowed.
        /// </summary>
        public enum ContextType : byte
        {
            UNKNOWN = 0,
            Criminal,
            Security,
            Matrix,
            Magic,
            Critter,
            Mischief,
            Swarm,
            CONTEXT_MAX
        }
        public enum FocusType : byte
        {
            UNKNOWN = 0,
            Melee,
            Ranged,
            Hacker,
            Rigger,
            Magician,
            Adept,
            FOCUS_MAX
        }
        /// <summary>
        /// Values are single bits so that several additionals can be combined with | and tested
        /// with HasFlag.
        /// </summary>
        [Flags]
        public enum AdditionalsType
        {
            NONE = 0,
            Leader = 1,
            Magician = 1 << 1,
            Technician = 1 << 2,
            Driver = 1 << 3
        }

        /// <summary>
        /// Starts at -1 in the constructor so that the first rating assigned always differs and the
        /// setter runs its full cascade.
        /// </summary>
        private int _rating;
        private ContextType _context;
        private FocusType _focus;
        private AdditionalsType _adds;

        private int _attrMean, _attrVar;
        private int _skillCount, _skillMean, _skillVar;

        private List<Skill> _mustHaveSkills;

        private RandomGenerator rand;

        public NpcGeneratorData()
        {
            _rating = -1;
            rand = new RandomGenerator();
            _mustHaveSkills = new List<Skill>();
            // The random rating set here fills in every other field through the Rating setter, so
            // a new instance starts out fully populated.
            Rating = rand.UniformInt(0, RatingBystander);
        }

        public int Rating
        {
            get { return _rating; }
            set
            {
                // Rejects values outside 0..8 before any state changes. Nothing is modified and no
                // event fires for an invalid value.
                if (value < 0 || value > RatingPrimeRunner)
                    throw new ArgumentOutOfRangeException("Rating", value, "Valid ratings are between 0 and " + RatingPrimeRunner);

                if (value != _rating)
                {
                    _rating = value;
                    if (RatingChanged != null)
                        RatingChanged(this, _rating);

                    // Setting Context first can make the Context setter pick a random focus. The
                    // Focus assignment that follows then overrides that pick: a random
                    // Melee..Adept focus for prime runners, UNKNOWN for bystanders.
                    if (_rating == RatingPrimeRunner || _rating == RatingBystander)
                    {
                        // prime runners or bystanders do not have other rules for randomization
                        Context = ContextType.UNKNOWN;
                        if (_rating == RatingPrimeRunner)
                            Focus = (FocusType)rand.UniformInt(1, (byte)FocusType.FOCUS_MAX);
                        else
                            Focus = FocusType.UNKNOWN;
                        Additionals = AdditionalsType.NONE;
                        // AttributeMean rewrites SkillMean, so SkillMean is assigned again
                        // afterwards. For a prime runner, mean 4 first gives (int)(0.75*4+0.4)=3,
                        // and the later assignment sets it to 4.
                        AttributeMean = _rating == RatingPrimeRunner ? 4 : 2;
                        AttributeVariance = _rating == RatingPrimeRunner ? 2 : 1;
                        SkillCount = _rating == RatingPrimeRunner ? 15 : 3;
                        SkillMean = _rating == RatingPrimeRunner ? 4 : 3;
                        SkillVariance = _rating == RatingPrimeRunner ? 2 : 2;
                    }
                    else
                    {

                        // A 25% chance to use a context other than Criminal or Security. Without
                        // the RunningWild rulebook only Critter remains, so the draw can only give
                        // Critter.
                        if (rand.UniformDeviate(0, 1) < 0.25)
                        {
                            // NPC has unique context
                            List<ContextType> contexts = allowedContexts();
                            contexts.Remove(ContextType.Criminal);
                            contexts.Remove(ContextType.Security);
                            if (contexts.Count > 0)
                                Context = contexts[rand.UniformInt(0, contexts.Count)];
                        }
                        // Context is not rerolled here. A context left over from an earlier rating
                        // stays unless the 25% draw replaced it, and only UNKNOWN is replaced with
                        // Criminal or Security. The upper bound Security + 1 shows that UniformInt
                        // is called with an exclusive upper limit.
                        if (Context == ContextType.UNKNOWN)
                        {
                            Context = (ContextType)rand.UniformInt((byte)ContextType.Criminal, (byte)ContextType.Security + 1);
                        }

                        // Additionals are chosen only after Context, and through it Focus, are
                        // final, because allowedAdds depends on both. Leader has a 50% chance and
                        // each of the others 20%.
                        Additionals = AdditionalsType.NONE;
                        List<AdditionalsType> adds = allowedAdds();
                        if (adds != null && adds.Count > 0)
                        {
                            if (adds.Contains(AdditionalsType.Leader) && rand.UniformDeviate(0, 1) < 0.5)
                                Additionals |= AdditionalsType.Leader;
                            if (adds.Contains(AdditionalsType.Magician) && rand.UniformDeviate(0, 1) < 0.2)
                                Additionals |= AdditionalsType.Magician;
                            if (adds.Contains(AdditionalsType.Technician) && rand.UniformDeviate(0, 1) < 0.2)
                                Additionals |= AdditionalsType.Technician;
                            if (adds.Contains(AdditionalsType.Driver) && rand.UniformDeviate(0, 1) < 0.2)
                                Additionals |= AdditionalsType.Driver;
                        }

                        // calculate and notify of attribute parameters
                        float rf = _rating + 1.0f;
                        // With rf = rating + 1, rating 3 gives rf 4 and an attribute mean of
                        // (int)3.6 = 3. Rating 0 gives 2 and rating 6 gives 5.
                        AttributeMean = (int)(0.5f * rf + 1.6f);
                        AttributeVariance = 1;

                        // calculate and notify of skill parameters
                        SkillCount = (int)(0.1f * rf * rf * rf - 0.5f * rf * rf + 1.1f * rf + 2.6f);
                        // Overrides the value AttributeMean just derived. Rating 3 gives (int)2.6
                        // = 2.
                        SkillMean = (int)(0.5f * rf + 0.6f);
                        SkillVariance = _rating > 2 ? 1 : 0;
                    }
                }
            }
        }

        public ContextType Context
        {
            get { return _context; }
            set
            {
                if (_context != value)
                {
                    _context = value;
                    if (ContextChanged != null)
                        ContextChanged(this, _context);

                    // Critter keeps only the Leader bit: any value above Leader means another bit
                    // is set, so it is masked down to Leader. Mischief, Swarm and anything higher
                    // drop all additionals.
                    if (_context >= ContextType.Critter)
                    { 
                        if(_context >= ContextType.Mischief)
                            Additionals = AdditionalsType.NONE;
                        else if (Additionals > AdditionalsType.Leader)
                            Additionals &= AdditionalsType.Leader;
                    }

                    List<FocusType> focuses = allowedFocuses();
                    if (focuses == null || focuses.Count == 0)
                        Focus = FocusType.UNKNOWN;
                    else
                    {
                        // The first two allowed focuses, Melee and usually Ranged, are picked half
                        // the time or whenever there are no more than two. Otherwise one of the
                        // rest is picked. For Criminal that means Melee or Ranged 50% of the time,
                        // else Hacker, Magician, Rigger or Adept. A critter without RunningWild
                        // has only Melee.
                        int possibleFocusCeiling = Math.Min(2, focuses.Count);
                        if (rand.UniformDeviate(0, 1) < 0.5 || focuses.Count <= 2)
                        { 
                            Focus = focuses[rand.UniformInt(0, possibleFocusCeiling)];
                        }
                        else
                        { 
                            Focus = focuses[rand.UniformInt(possibleFocusCeiling, focuses.Count)];
                        }
                    }
                }
            }
        }

        public FocusType Focus
        {
            get { return _focus; }
            set
            {
                if (_focus != value)
                {
                    _focus = value;
                    // A focus already covers the matching additional, so that additional is
                    // cleared: Magician removes Magician, Hacker removes Technician and Rigger
                    // removes Driver. FocusChanged fires after any such change to Additionals.
                    if (_focus == FocusType.Magician && HasAdditional(AdditionalsType.Magician))
                    {
                        Additionals &= ~AdditionalsType.Magician;
                    }
                    else if (_focus == FocusType.Hacker && HasAdditional(AdditionalsType.Technician))
                    {
                        Additionals &= ~AdditionalsType.Technician;
                    }
                    else if (_focus == FocusType.Rigger && HasAdditional(AdditionalsType.Driver))
                    {
                        Additionals &= ~AdditionalsType.Driver;
                    }

                    if (FocusChanged != null)
                        FocusChanged(this, _focus);
                }
            }
        }

        public AdditionalsType Additionals
        {
            get { return _adds; }
            set
            {
                if (_adds != value)
                {
                    _adds = value;
                    if (AdditionalsChanged != null)
                        AdditionalsChanged(this, _adds);
                }
            }
        }

        public int AttributeMean
        {
            get { return _attrMean; }
            set
            {
                if (_attrMean != value)
                {
                    _attrMean = value;
                    if (AttributesChanged != null)
                        AttributesChanged(this, _attrMean, _attrVar);
                    // A changed attribute mean always resets SkillMean, for example mean 4 gives
                    // 3. Code that wants its own SkillMean must set it after AttributeMean.
                    SkillMean = (int)(0.75f * _attrMean + 0.4f);
                }
            }
        }

        public int AttributeVariance
        {
            get { return _attrVar; }
            set
            {
                if (_attrVar != value)
                {
                    _attrVar = value;
                    if (AttributesChanged != null)
                        AttributesChanged(this, _attrMean, _attrVar);
                }
            }
        }

        public int SkillCount
        {
            get { return _skillCount; }
            set
            {
                if (_skillCount != value)
                {
                    _skillCount = value;
                    // Count, mean and variance each raise SkillsChanged on their own, so when
                    // several are set in a row, handlers see each intermediate combination.
                    if (SkillsChanged != null)
                        SkillsChanged(this, _skillCount, _skillMean, _skillVar);
                }
            }
        }

        public int SkillMean
        {
            get { return _skillMean; }
            set
            {
                if (_skillMean != value)
                {
                    _skillMean = value;
                    if (SkillsChanged != null)
                        SkillsChanged(this, _skillCount, _skillMean, _skillVar);
                }
            }
        }

        public int SkillVariance
        {
            get { return _skillVar; }
            set
            {
                if (_skillVar != value)
                {
                    _skillVar = value;
                    if (SkillsChanged != null)
                        SkillsChanged(this, _skillCount, _skillMean, _skillVar);
                }
            }
        }

        public bool HasAdditionals()
        {
            return _adds != AdditionalsType.NONE;
        }

        public bool HasAdditional(AdditionalsType type)
        {
            // Enum.HasFlag with NONE (0) returns true for any value, since it only checks that the
            // argument's bits are set.
            return _adds.HasFlag(type);
        }

        public void ClearMustHaveSkills()
        {
            _mustHaveSkills.Clear();
        }

        public void AddMustHaveSkill(Skill s)
        {
            // Duplicates are skipped according to List.Contains, which uses Skill's equality.
            if (!_mustHaveSkills.Contains(s))
                _mustHaveSkills.Add(s);
        }

        /// <summary>
        /// The getter returns the internal list itself, so changes made by callers affect this
        /// object. The setter replaces the list used by AddMustHaveSkill and ClearMustHaveSkills.
        /// </summary>
        public List<Skill> MustHaveSkills
        {
            get { return _mustHaveSkills; }
            set
            {
                _mustHaveSkills = value;
            }
        }

        /// <summary>
        /// Returns null for bystanders and prime runners. Otherwise it returns Criminal, Security
        /// and Critter, plus Mischief and Swarm when RunningWild is active. Matrix and Magic are
        /// never offered.
        /// </summary>
        public List<ContextType> allowedContexts()
        {
            List<ContextType> contexts = null;
            if (_rating < RatingBystander)
            {
                contexts = new List<ContextType>();
                contexts.Add(ContextType.Criminal);
                contexts.Add(ContextType.Security);
                contexts.Add(ContextType.Critter);
                if (Options.isRulebookActive(Options.Rulebook.RunningWild))
                {
                    contexts.Add(ContextType.Mischief);
                    contexts.Add(ContextType.Swarm);
                }
            }
            return contexts;
        }

        /// <summary>
        /// Returns null for bystanders and for Matrix or Magic contexts, which makes the Context
        /// setter set Focus to UNKNOWN. The order of the list matters, because the Context setter
        /// treats its first two entries as the common choices.
        /// </summary>
        public List<FocusType> allowedFocuses()
        {
            if (_rating == RatingBystander)
                return null;
            if (_context == ContextType.Matrix || _context == ContextType.Magic)
                return null;
            List<FocusType> focuses = new List<FocusType>();
            focuses.Add(FocusType.Melee); // melee is always okay
            // Critter contexts get Ranged, Hacker and Magician only with RunningWild. Rigger and
            // Adept are only offered below Critter.
            if (Context < ContextType.Critter || Options.isRulebookActive(Options.Rulebook.RunningWild))
            {
                focuses.Add(FocusType.Ranged);
                focuses.Add(FocusType.Hacker);
                focuses.Add(FocusType.Magician);
            }
            if (Context < ContextType.Critter)
            {
                focuses.Add(FocusType.Rigger);
                focuses.Add(FocusType.Adept);
            }
            return focuses;
        }

        /// <summary>
        /// Returns null for ratings 7 and 8 and for Mischief or higher. Critters may only be
        /// leaders. The additional that matches the current focus is left out, in the same way the
        /// Focus setter clears it.
        /// </summary>
        public List<AdditionalsType> allowedAdds()
        {
            List<AdditionalsType> adds = null;
            if (_rating < RatingBystander && Context < ContextType.Mischief)
            {
                adds = new List<AdditionalsType>();
                adds.Add(AdditionalsType.Leader);
                if (Context < ContextType.Critter)
                {
                    // we've excluded the critters
                    if (_focus != FocusType.Magician)
                        adds.Add(AdditionalsType.Magician);
                    if (_focus != FocusType.Hacker)
                        adds.Add(AdditionalsType.Technician);
                    if (_focus != FocusType.Rigger)
                        adds.Add(AdditionalsType.Driver);
                }
            }
            return adds;
        }

        public void suggestedGroupSizes(out int min, out int max)
        {
            min = 1;
            // Rating 3 allows at most 12 members. Each additional then raises the minimum by one,
            // so Leader plus Driver gives min 3.
            max = 15 - _rating; // We want to keep squad sizes manageable

            if (Additionals.HasFlag(AdditionalsType.Leader))
                min += 1;
            if (Additionals.HasFlag(AdditionalsType.Magician))
                min += 1;
            if (Additionals.HasFlag(AdditionalsType.Technician))
                min += 1;
            if (Additionals.HasFlag(AdditionalsType.Driver))
                min += 1;

            if (_rating == RatingPrimeRunner)
                max = 3;

            if (Context == ContextType.Mischief)
            {
                // Mischief and Swarm groups double with each rating. Mischief at rating 3 gives
                // min 3*4 = 12 and max 23. Swarm at rating 2 gives 10 and 19. At rating 0,
                // (int)Math.Pow(2, -1) is 0, so min becomes 0 and max -1.
                min = 3 * (int)Math.Pow(2, (_rating - 1));
                max = min * 2 - 1;
            }
            else if (Context == ContextType.Swarm)
            {
                min = 5 * (int)Math.Pow(2, (_rating - 1));
                max = min * 2 - 1;
            }
        }

        public List<string> suggestedNames()
        {
            // Builds a new NpcGenerator from the current settings on every call, so the result
            // reflects the values at the moment of the call.
            NpcGenerator tmp = new NpcGenerator(this);
            return tmp.getSuggestedNames();
        }

        public List<string> possibleSkills()
        {
            NpcGenerator tmp = new NpcGenerator(this);
            return tmp.getPossibleSkills();
        }

        public RandomGenerator RNG
        {
            get { return rand; }
        }

        public override string ToString()
        {
            string adds = "";
            if (_adds.HasFlag(AdditionalsType.Leader))
                adds += " +LEADER";
            if (_adds.HasFlag(AdditionalsType.Magician))
                adds += " +Mage";
            if (_adds.HasFlag(AdditionalsType.Technician))
                adds += " +Tech";
            if (_adds.HasFlag(AdditionalsType.Driver))
                adds += " +Driver";

            // For example "R3, Criminal, Ranged +LEADER +Tech".
            return string.Format("R{0}, {1}, {2}", _rating, _context, _focus) + adds;
        }
    }
}
