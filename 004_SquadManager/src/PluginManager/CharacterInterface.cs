/*
 * Adapts an ActorManager to the ISquadManagerCharacterInterface that plugins use, exposing its
 * name, portrait, story text, Edge, attributes, skills, damage and tags. Nearly every member reads
 * Actor without a null check, so Actor must be assigned before a plugin calls in. Members test
 * whether Actor is a CharManager or a PersonaManager and take a branch for each; any other actor
 * gets neutral defaults such as 0, null or an empty result. GetPool builds on GetSkill, and the
 * GetTestResult overloads only roll dice through the static DicePool, without touching Actor.
 */
using System;
using System.Collections.Generic;
using SquadManagerPluginInterfaces;
using System.Drawing;
using DicePoolServiceProvider;
using Squad_Manager.Actors;
using Squad_Manager.Equipment;

namespace PluginManager
{
    public class CharacterInterface : ISquadManagerCharacterInterface
    {
        /// <summary>
        /// The wrapped actor, settable only inside this assembly; the `as CharManager` and `as
        /// PersonaManager` tests on it decide which branch each member takes.
        /// </summary>
        public Squad_Manager.Actors.ActorManager Actor { get; internal set; }

        #region ISquadManagerCharacterInterface Members

        public string Name
        {
            get { return Actor.A.Name; }
        }

        public bool NPC
        {
            get { return Actor.NPC; }
        }

        public string Type
        {
            get { return Actor.A.TypeName; }
        }

        /// <summary>
        /// Prefers the portrait from Actor.A and falls back to the extended portrait of a character
        /// only when that is null; the result can still be null. A maxSize of 0 or below returns
        /// the image unscaled, while a positive size replaces it with a padded thumbnail of that
        /// size.
        /// </summary>
        public Image GetImage(int maxSize = 0)
        {
            Image image = Actor.A.getPortrait();
            if (image == null && Actor.isCharManager() != null)
            {
                image = Actor.isCharManager().C.getPortraitExtended();
            }

            if (maxSize > 0 && image != null)
            {
                image = ActorManager.getPaddedThumbnail(maxSize, true, image);
            }
            return image;
        }

        /// <summary>
        /// Only character managers have a story; every other actor reports null.
        /// </summary>
        public string Description
        {
            get
            {
                if (Actor.isCharManager() != null)
                {
                    return Actor.isCharManager().C.Story;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Joins the old story and the new text with a newline: "A" plus "B" becomes "A\nB", and an
        /// empty story leaves a leading newline. Other actors ignore the call.
        /// </summary>
        public void AppendToDescription(string text)
        {
            if (Actor.isCharManager() != null)
            {
                String newDescription = Actor.isCharManager().C.Story + "\n" + text;
                Actor.isCharManager().C.Story = newDescription;
            }
        }
        #endregion


        /// <summary>
        /// Actors that are not characters report an essence of 0.
        /// </summary>
        public float GetEssence()
        {
            if (Actor as CharManager != null)
            {
                return ((CharManager)Actor).C.getEssence();
            }
            else
            {
                return 0;
            }
        }


        #region ISquadManagerCharacterInterface Members

        public int GetRemainingEdge()
        {
            if (Actor as CharManager != null)
            {
                return ((CharManager)Actor).C.getRemainingEdge();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuit calls useEdge only for characters; every other actor gets
        /// false and nothing changes.
        /// </summary>
        public bool UseEdge()
        {
            return Actor as CharManager != null && ((CharManager)Actor).C.useEdge();
        }

        /// <summary>
        /// Clamps the new remaining Edge to the range from 0 to the character's EDG attribute
        /// before storing it. For example, remaining 2 with delta +5 and EDG 4 gives 7, which is
        /// clamped to 4; remaining 2 with delta -3 gives -1, which is clamped to 0. Non-characters
        /// store nothing and return 0.
        /// </summary>
        public int ChangeEdge(int delta)
        {
            if (Actor as CharManager != null)
            {
                Character c = ((CharManager)Actor).C;
                int newEdge = c.getRemainingEdge() + delta;
                if (newEdge < 0)
                {
                    newEdge = 0;
                }

                if (newEdge > c.getAttributeValue(Squad_Manager.Actors.Attribute.Type.EDG))
                {
                    newEdge = c.getAttributeValue(Squad_Manager.Actors.Attribute.Type.EDG);
                }

                c.setRemainingEdge(newEdge);
                return newEdge;
            }
            return 0;
        }

        /// <summary>
        /// Like UseEdge, only characters reach burnEdge; all other actors get false.
        /// </summary>
        public bool BurnEdge()
        {
            return Actor as CharManager != null && ((CharManager)Actor).C.burnEdge();
        }

        /// <summary>
        /// Maps the plugin attribute enum onto the character attribute enum, or onto the matrix
        /// stats of a persona's base commlink. A type that does not fit the actor kind throws
        /// ArgumentException, for example FIREWALL on a character or BOD on a persona. Any other
        /// actor gets an unfilled Attribute.
        /// </summary>
        public SquadManagerPluginInterfaces.Attribute GetAttribute(SquadManagerPluginInterfaces.Attribute.Type type)
        {
            SquadManagerPluginInterfaces.Attribute result = new SquadManagerPluginInterfaces.Attribute();
            if (Actor as CharManager != null)
            {
                Squad_Manager.Actors.Attribute.Type t;
                switch (type)
                {
                    case SquadManagerPluginInterfaces.Attribute.Type.BOD:
                        t = Squad_Manager.Actors.Attribute.Type.BOD;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.AGI:
                        t = Squad_Manager.Actors.Attribute.Type.AGI;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.REA:
                        t = Squad_Manager.Actors.Attribute.Type.REA;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.STR:
                        t = Squad_Manager.Actors.Attribute.Type.STR;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.CHA:
                        t = Squad_Manager.Actors.Attribute.Type.CHA;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.INT:
                        t = Squad_Manager.Actors.Attribute.Type.INT;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.LOG:
                        t = Squad_Manager.Actors.Attribute.Type.LOG;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.WIL:
                        t = Squad_Manager.Actors.Attribute.Type.WIL;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.EDG:
                        t = Squad_Manager.Actors.Attribute.Type.EDG;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.MAG:
                        t = Squad_Manager.Actors.Attribute.Type.MAG;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.RES:
                        t = Squad_Manager.Actors.Attribute.Type.RES;
                        break;
                    default:
                        throw new ArgumentException();
                }

                // The natural value comes from NaturalValue, the augmented value from Value, and
                // the modifier is the character's total for the same attribute type.
                Squad_Manager.Actors.Attribute attribute = ((CharManager)Actor).C.getAttribute(t);
                result.naturalValue                     = attribute.NaturalValue;
                result.augmentedValue                   = attribute.Value;
                result.currentModifier                  = ((CharManager)Actor).C.getTotalModifiers(attribute.t);
            }
            else if (Actor as PersonaManager != null)
            {
                // Commlink stats have no separate augmented value, so both naturalValue and
                // augmentedValue get the cast stat. The modifier comes from the matching *Modifier
                // property.
                int naturalValue = 0, currentModifier = 0;
                Commlink com        = ((PersonaManager)Actor).P.BaseCommlink;
                switch (type)
                {
                    case SquadManagerPluginInterfaces.Attribute.Type.FIREWALL:
                        naturalValue = (int)com.Firewall;
                        currentModifier = com.FirewallModifier;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.RESPONSE:
                        naturalValue = (int)com.Response;
                        currentModifier = com.ResponseModifier;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.SIGNAL:
                        naturalValue = (int)com.Signal;
                        currentModifier = com.SignalModifier;
                        break;
                    case SquadManagerPluginInterfaces.Attribute.Type.SYSTEM:
                        naturalValue = (int)com.System;
                        currentModifier = com.SystemModifier;
                        break;
                    default:
                        throw new ArgumentException();
                }
                result.naturalValue = naturalValue;
                result.augmentedValue = naturalValue;
                result.currentModifier = currentModifier;
            }

            return result;
        }

        /// <summary>
        /// Starts from Value 0, ConnectedAttributeValue 0 and no specialization; actors that are
        /// neither characters nor personas get exactly that. Characters are searched first by the
        /// given name and then by its locale translation.
        /// </summary>
        public SquadManagerPluginInterfaces.Skill GetSkill(string name)
        {
            SquadManagerPluginInterfaces.Skill result = new SquadManagerPluginInterfaces.Skill();
            result.Value                = 0;
            result.ConnectedAttributeValue = 0;
            result.Specialization       = null;
            if (Actor as CharManager != null)
            {
                String localeName = Squad_Manager.Actors.Skill.translateEnglishSkillToLocale(name);
                Character c = ((CharManager)Actor).C;
                Squad_Manager.Actors.Skill skill = c.searchSkill(name);
                if (skill == null)
                {
                    skill = c.searchSkill(localeName);
                }

                if (skill != null)
                {
                    result.Value                    = skill.Rank;
                    // The connected value is the skill's attribute value plus the total modifiers
                    // of its linked attribute, so it already includes augmentation and penalties.
                    result.ConnectedAttributeValue  = skill.getAttribute() + c.getTotalModifiers(skill.getLinkedAttribute().t);
                    result.Specialization           = skill.Specialization;
                }
                else
                {
                    // A skill the character lacks gets Value -1, and the attribute comes from the
                    // first entry in Skill.AllSkills whose name matches. With AGI 4 and a modifier
                    // of -1 this gives -1 and 3, so GetPool returns 2. If no entry matches, the
                    // attribute part stays 0.
                    result.Value                    = -1;

                    foreach (Squad_Manager.Actors.Skill s in Squad_Manager.Actors.Skill.AllSkills)
                    {
                        if (s.Name == name || s.Name == localeName)
                        {
                            Squad_Manager.Actors.Attribute.Type t = s.getLinkedAttribute().t;
                            result.ConnectedAttributeValue = c.getAttributeValue(t) + c.getTotalModifiers(t);
                            break;
                        }
                    }
                }
            }
            else if (Actor as PersonaManager != null)
            {
                // For personas the name is treated as a program, looked up directly and then by
                // its locale translation. Only an active program changes the result.
                Persona p = ((PersonaManager)Actor).P;
                MatrixProgram program = p.BaseCommlink.findProgram(name);
                if (program == null)
                {
                    program = p.BaseCommlink.findProgram(MatrixProgram.translateEnglishProgramToLocale(name));
                }

                if (program != null && program.IsActive)
                {
                    // Value stays 0 when the program names no skill or the name "none", and
                    // becomes -1 when the base character lacks that skill. In every case the
                    // connected value is the program rank plus the persona's total modifiers.
                    String skillName = MatrixProgram.skillUsedWithProgram(program);
                    if (!String.IsNullOrWhiteSpace(skillName) && skillName != "none")
                    {
                        Squad_Manager.Actors.Skill skill = p.BaseCharacter.C.searchSkill(skillName);
                        if (skill != null)
                        {
                            result.Value = skill.Rank;
                        }
                        else
                        {
                            result.Value = -1;
                        }
                    }
                    result.ConnectedAttributeValue = program.Rank + p.getTotalModifiers();
                }
            }

            return result;
        }


        /// <summary>
        /// The pool is rank plus connected value. For example, rank 3 with a connected value of 5
        /// gives 8, and an unlearned skill's -1 lowers the pool by one.
        /// </summary>
        public int GetPool(string name)
        {
            SquadManagerPluginInterfaces.Skill skill        = GetSkill(name);
            return skill.Value + skill.ConnectedAttributeValue;
        }


        /// <summary>
        /// The three-value overload rolls a success test and copies back only the hit total and the
        /// glitch flag.
        /// </summary>
        public TestResultSuccess GetTestResult(int Attribute, int Skill, int Mod)
        {
            TestResultSuccess result    = new TestResultSuccess();
            TestResult t                = DicePool.rollSuccessTest(Skill, Attribute, 0, 0, Mod);
            result.Hits                 = t.totalHits;
            result.Glitch               = t.wasGlitch;
            return result;
        }

        /// <summary>
        /// The pool-only overload puts the whole pool into one argument of the same roll, with 0
        /// for every other count and no modifier.
        /// </summary>
        public TestResultSuccess GetTestResult(int Pool)
        {
            TestResultSuccess result    = new TestResultSuccess();
            TestResult t                = DicePool.rollSuccessTest(0, Pool, 0, 0, 0);
            result.Hits                 = t.totalHits;
            result.Glitch               = t.wasGlitch;
            return result;
        }

        /// <summary>
        /// The extended test passes Target through and copies back the intervals needed, the net
        /// hits and the glitch flag.
        /// </summary>
        public TestResultExtended GetTestResult(int Attribute, int Skill, int Mod, int Target)
        {
            TestResultExtended result       = new TestResultExtended();
            TestResult t                    = DicePool.rollExtendedTest(Attribute, Skill, 0, Target, false, Mod);
            result.Intervals                = t.numberOfIntervalsNeeded;
            result.NetHits                  = t.netHits;
            result.Glitched                 = t.wasGlitch;
            return result;
        }

        /// <summary>
        /// Same as the previous overload, with the pool in one argument and 0 for the others and
        /// for the modifier.
        /// </summary>
        public TestResultExtended GetTestResult(int Pool, int Target)
        {
            TestResultExtended result       = new TestResultExtended();
            TestResult t                    = DicePool.rollExtendedTest(0, Pool, 0, Target, false, 0);
            result.Intervals                = t.numberOfIntervalsNeeded;
            result.NetHits                  = t.netHits;
            result.Glitched                 = t.wasGlitch;
            return result;
        }


        /// <summary>
        /// Starts from a stable monitor with every track and maximum at 0. Characters fill stun
        /// from the true calls and physical from the false calls, with the overflow maximum taken
        /// from BOD. Personas fill only the physical track and the modifier, so their stun and
        /// overflow stay 0 and Stable stays true.
        /// </summary>
        public ConditionMonitor GetDamage()
        {
            ConditionMonitor condition      = new ConditionMonitor();

            condition.Stable                = true;
            condition.Stun                  = condition.StunMax     = 0;
            condition.Physical              = condition.PhysicalMax = 0;
            condition.Overflow              = condition.OverflowMax = 0;
            condition.Modifier              = 0;

            if (Actor as CharManager != null)
            {
                Character c                 = Actor.isCharManager().C;
                condition.Stable            = c.isStabilized();
                condition.Stun              = c.getCurrentDamage(true);
                condition.StunMax           = c.getDamageBoxes(true);
                condition.Physical          = c.getCurrentDamage(false);
                condition.PhysicalMax       = c.getDamageBoxes(false);
                condition.Overflow          = c.getCurrentOverflow();
                condition.OverflowMax       = c.getAttributeValue(Squad_Manager.Actors.Attribute.Type.BOD);
                condition.Modifier          = c.getDamageModifier();
            }
            else if (Actor as PersonaManager != null)
            {
                Persona p                   = Actor.isPersonaManager().P;
                condition.Physical          = p.getCurrentDamage();
                condition.PhysicalMax       = p.getDamageBoxes();
                condition.Modifier          = p.getDamageModifier();
            }

            return condition;
        }

        public void SetDamage(int stun, int physical, int overflow, bool stable)
        {
            if (Actor as CharManager != null)
            {
                Character c                 = Actor.isCharManager().C;
                // setDamage takes physical first and stun second, the reverse of this method's own
                // parameter order.
                c.setDamage(physical, stun, overflow);
                // The stable flag is applied on every call, so passing false actively destabilizes
                // the character.
                if (stable)
                {
                    c.stabilize();
                }
                else
                {
                    c.destabilize();
                }
            }
            else if (Actor as PersonaManager != null)
            {
                Persona p                   = Actor.isPersonaManager().P;
                // Personas keep only the physical value; stun, overflow and the stable flag are
                // ignored. Other actors ignore the whole call.
                p.setDamage(physical);
            }
        }


        public void SetTag(string key, string value)
        {
            // The indexer adds a missing key and overwrites an existing one.
            Actor.A.Tags[key] = value;
        }

        #endregion


        #region ISquadManagerCharacterInterface Members


        /// <summary>
        /// Returns null for a missing key, so callers cannot tell a missing key apart from a stored
        /// null.
        /// </summary>
        public string GetTag(string key)
        {
            if (Actor.A.Tags.ContainsKey(key))
            {
                return Actor.A.Tags[key];
            }
            return null;
        }

        #endregion


        #region ISquadManagerCharacterInterface Members


        public void ClearTag(string key)
        {
            Actor.A.Tags.Remove(key);
        }

        #endregion
    }
}
