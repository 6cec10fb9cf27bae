/*
 * Keeps an on/off flag for every house rule in a static table and mirrors some of those switches
 * into the dice-pool settings. The static constructor seeds every enum value as off, including
 * UNKNOWN and the range markers, so lookups by key never miss. setInEffect writes the table and
 * pushes four of the rules into ModificationRules, while isInEffect reads it back behind rulebook
 * gates. Rule wraps one value so a list can show it through ToString and toggle it through
 * IsActive, and findRuleByString maps a stored name back to a value.
 */
using System;
using System.Collections.Generic;
using Squad_Manager.UI;
using DicePoolServiceProvider;

namespace Squad_Manager.General
{
    public static class HouseRules
    {
        static HouseRules()
        {
            // The capacity is the number of enum members, so the table is sized once for every
            // key, markers included.
            activeRules = new Dictionary<Rules, bool>(Enum.GetValues(typeof(Rules)).Length);
            foreach (Rules r in Enum.GetValues(typeof(Rules)))
            {
                activeRules.Add(r, false);
            }
        }

        /// <summary>
        /// Range markers group the values: a rule strictly between a BEGIN marker and its matching
        /// END marker only counts while that rulebook is active, which isInEffect checks by
        /// comparing byte values.
        /// </summary>
        public enum Rules : byte
        {
            UNKNOWN = 0,

            HitOn4 = 1,
            EdgeNegatesFullDamage = 2,
            RuleOf6ForAll = 3,
            DontConvertPhysicalDamageToStun = 4,
            LimitHitsToDoubleSkill = 5,
            OnlyUseRemainingEdgeDice = 6,
            Count2AsGlitchWithoutSkill = 7,
            FightTestAsSuccessTest = 8,
            SubtractArmorFromDamage = 9,

            BEGIN_UNWIRED_RULES = 10,
            UseAttributeInsteadOfProgram = 11,
            EmploySecurityTally = 12,
            END_UNWIRED_RULES = 13,

            BEGIN_STREETMAGIC_RULES = 14,
            END_STREETMAGIC_RULES = 15
        };

        /// <summary>
        /// Matches the exact, case-sensitive member name, so "HitOn4" gives HitOn4, while "hiton4"
        /// or any unknown text gives UNKNOWN.
        /// </summary>
        public static Rules findRuleByString(string ruleName)
        {
            foreach (Rules r in Enum.GetValues(typeof(Rules)))
            {
                if (Enum.GetName(typeof(Rules), r) == ruleName)
                {
                    return r;
                }
            }

            return Rules.UNKNOWN;
        }

        private static Dictionary<Rules, bool> activeRules;

        /// <summary>
        /// Holds only the rule value and keeps its state in the static table, so several Rule
        /// objects for the same value share one flag.
        /// </summary>
        public class Rule
        {
            public Rule(Rules r)
            {
                _r = r;
            }

            public Rules Type
            {
                get
                {
                    return _r;
                }
            }

            public bool IsActive
            {
                get
                {
                    // Reads through isInEffect, so IsActive can report false while the stored flag
                    // is true, as long as the rule's rulebook is off.
                    return isInEffect(_r);
                }

                set
                {
                    setInEffect(_r, value);
                }
            }

            public override string ToString()
            {
                // Markers and UNKNOWN have neither category nor description, so they render as ":
                // ".
                return getCategory(_r) + ": " + getDescription(_r);
            }

            private Rules _r;
        }

        public static bool someHouseRulesActive()
        {
            // Checks the raw stored flags without the rulebook gates in isInEffect, so an enabled
            // Unwired rule counts here even while that rulebook is off.
            return activeRules.ContainsValue(true);
        }

        public static string getCategory(Rules r)
        {
            switch (r)
            {
                case Rules.HitOn4:
                case Rules.EdgeNegatesFullDamage:
                case Rules.RuleOf6ForAll:
                    return Messages.CinematicGameplay;
                case Rules.DontConvertPhysicalDamageToStun:
                    return Messages.MoreLethalGameplay;
                case Rules.LimitHitsToDoubleSkill:
                case Rules.OnlyUseRemainingEdgeDice:
                case Rules.Count2AsGlitchWithoutSkill:
                    return Messages.GrittierGameplay;
                case Rules.FightTestAsSuccessTest:
                case Rules.SubtractArmorFromDamage:
                    return Messages.AlternateCombat;
                case Rules.UseAttributeInsteadOfProgram:
                case Rules.EmploySecurityTally:
                    return Messages.AlternateMatrixRules;
            }

            // UNKNOWN and the range markers fall through every case and get an empty category.
            return "";
        }

        public static string getDescription(Rules r)
        {
            switch (r)
            {
                case Rules.HitOn4:
                    return Messages.HouseRule_HitsOn4;
                case Rules.EdgeNegatesFullDamage:
                    return Messages.HouseRule_EdgeNegatesFullDamage;
                case Rules.RuleOf6ForAll:
                    return Messages.HouseRule_RuleOf6ForAll;
                case Rules.DontConvertPhysicalDamageToStun:
                    return Messages.HouseRule_DontConvertPhysicalDamageToStun;
                case Rules.LimitHitsToDoubleSkill:
                    return Messages.HouseRule_LimitHitsToDoubleSkill;
                case Rules.OnlyUseRemainingEdgeDice:
                    return Messages.HouseRule_OnlyUseRemainingEdgeDice;
                case Rules.Count2AsGlitchWithoutSkill:
                    return Messages.HouseRule_Count2AsGlitchWithoutSkill;
                case Rules.FightTestAsSuccessTest:
                    return Messages.HouseRule_CombatAsSuccessTest;
                case Rules.SubtractArmorFromDamage:
                    return Messages.HouseRule_SubtractArmorFromDamage;
                case Rules.UseAttributeInsteadOfProgram:
                    return Messages.HouseRule_UseAttributeInsteadOfProgram;
                case Rules.EmploySecurityTally:
                    return Messages.HouseRule_EmploySecurityTally;
            }

            return "";
        }

        public static void activateRule(Rules r)
        {
            setInEffect(r, true);
        }

        public static void deactivateRule(Rules r)
        {
            setInEffect(r, false);
        }

        public static void setInEffect(Rules r, bool value)
        {
            // The flag is stored for every value, but only four rules are also pushed into
            // ModificationRules; every other rule is only remembered here and must be read back
            // through isInEffect.
            activeRules[r] = value;
            switch (r)
            {
                case Rules.HitOn4:
                    ModificationRules.CountAsHitOn4 = value;
                    break;
                case Rules.RuleOf6ForAll:
                    ModificationRules.ApplyRuleOf6ToAllTests = value;
                    break;
                case Rules.LimitHitsToDoubleSkill:
                    ModificationRules.LimitPossibleHitsToDoubleSkill = value;
                    break;
                case Rules.Count2AsGlitchWithoutSkill:
                    ModificationRules.Count2ForGlitchWithoutSkill = value;
                    break;
                case Rules.EdgeNegatesFullDamage:
                case Rules.DontConvertPhysicalDamageToStun:
                case Rules.OnlyUseRemainingEdgeDice:
                default:
                    break;
            }
        }

        public static bool isInEffect(Rules r)
        {
            // Markers and UNKNOWN are never in effect, whatever their stored flag says.
            switch (r)
            {
                case Rules.UNKNOWN:
                case Rules.BEGIN_UNWIRED_RULES:
                case Rules.END_UNWIRED_RULES:
                case Rules.BEGIN_STREETMAGIC_RULES:
                case Rules.END_STREETMAGIC_RULES:
                    return false;
            }

            // UNWIRED only rules
            if ((byte)r > (byte)Rules.BEGIN_UNWIRED_RULES &&
                (byte)r < (byte)Rules.END_UNWIRED_RULES &&
                !Options.isRulebookActive(Options.Rulebook.Unwired))
            {
                // For example, EmploySecurityTally is 12, which lies between 10 and 13, so it
                // reads as off unless the Unwired rulebook is active.
                return false;
            }

            // STREETMAGIC only rules
            if ((byte)r > (byte)Rules.BEGIN_STREETMAGIC_RULES &&
                (byte)r < (byte)Rules.END_STREETMAGIC_RULES &&
                !Options.isRulebookActive(Options.Rulebook.StreetMagic))
            {
                // No member lies strictly between 14 and 15, so this branch cannot return yet; any
                // new Street Magic rule has to be numbered inside that range to be gated.
                return false;
            }

            // The indexer cannot miss, because the static constructor added every enum value.
            return activeRules[r];
        }
    }
}
