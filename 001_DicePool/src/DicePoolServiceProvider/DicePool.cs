using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace DicePoolServiceProvider
{
    //Version 2: Cryptographically Random.

    /// <summary>
    /// A collection of Shadowrun/Earthdawn Dice Pool Tests.
    /// </summary>
    public class DicePool
    {       
        /// <summary>
        /// A cryptographically random number generator.
        /// </summary>
        protected static RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

        //Single d6 roll.     
        /// <summary>
        /// Roll a single die, with Crypto RNG.
        /// </summary>
        /// <returns>A random integer in the range 1-6.</returns>
        public static int rollSingleDie()
        {
            byte[] bytes = new byte[1];
            // Bytes 252-255 are drawn again. 252 is 42 × 6, so 0-251 gives each face exactly 42
            // chances. Keeping all 256 values would let 1-4 come up 43 times in 256 against 42 for
            // 5 and 6.
            do
            {
                rng.GetBytes(bytes);
            } while (bytes[0] >= 252);
            
            // Converts the bytes (0-251) to 1 - 6.
            return Convert.ToInt32(bytes[0]) % 6 + 1;
        }

        /// <summary>
        /// Roll a success test (generally, a dice pool made up of one stat & skill)
        /// </summary>
        public static TestResult rollSuccessTest(int attribute, int skill, int threshold, int edge, int modifiers)
        {
            TestResult result = new TestResult();
            result.type = TestResult.testType.SUCCESS;
            
            int dicepool = attribute+skill+modifiers;
            if (skill == 0) {dicepool--;} //reduce by 1 if no skill.
            // Example: attribute 2, skill 0 and modifiers -1 give 0 dice. With edge 3 the test
            // rolls 3 dice as a long shot; with edge 0 nothing is rolled.
            if (dicepool <= 0)
            {
                //In general, more edge isn't going to help with this, because 0+edge is always <= 1+edge so may as well pool now, and keep the rest for later.
                //So, consider edge pierces on a net Zero dice pool..
                if (edge > 0) 
                {
                    dicepool = 0; //this will be re-added later.
                    result.wasLongShot = true;
                }
                else
                {
                    // Every field stays at its default, so a pool with no dice and no edge is a
                    // failure with nothing rolled.
                    return result;
                }
            }
            
            dicepool = edge + dicepool; //Dice pool increased by edge (cumulative when piercing multiple times)
            result.totalDiceRolled = dicepool;
            
            //Buying successes
            if (threshold > 0) 
            {
                
                //If threshold/value of 3 is exceeded (4 or greater) and had previously failed, you can buy successes with edge.
                if (dicepool >= (threshold*4)) 
                {
                    // Example: with threshold 2 this is set from 8 dice up. This only sets the
                    // flag; no hits are bought here.
                    result.successCanBeBought = true;
                }
            }
            
            //Roll
            int[] singles = new int[dicepool];
            // Each entry is the sum of one die and all its rule-of-6 rerolls, so 6, 6, 3 stores 15
            // and values can exceed 6.
            result.singleDice = singles;
            
            int die;
            int hitOn5 = 5; //original rules, hit on 5 or 6.
            int glitchOn1 = 1; //value to count towards glitches.
            if (ModificationRules.CountAsHitOn4) { hitOn5 = 4; } //hit on 5 or 6 is default, unless CountAsHitOn4 == true
            // With this rule on and no skill, 2s count towards glitches instead of 1s, not in
            // addition to them.
            if(ModificationRules.Count2ForGlitchWithoutSkill && skill == 0) { glitchOn1 = 2; } //usually, count 1 towards "glitches", but user setting changes this.
            
            for (int i = 0; i < dicepool; i++)
            {
                die = rollSingleDie();
                singles[i] = die;
                
                if (die >= hitOn5) { result.totalHits++;}
                // Glitch dice are counted from the first roll of each die only. Rerolls after a 6
                // can add hits but never add glitch dice.
                if (die == glitchOn1) { result.ones++;} //normally, 1 counts as a "fail" on glitch checks, but this can vary.
                
                //rule of 6:
                if (edge > 0 || ModificationRules.ApplyRuleOf6ToAllTests)
                {
                    // Any edge, including edge that rescued a long shot, makes 6s explode on every
                    // die in the pool.
                    if (die == 6) 
                    {
                        //originally, 6s would be rerolled, but this destroys the count of "ones", so instead, we do it internally.
                        //6s can have several successive rolls on top the first, so this is designed to accomodated those.
                        do 
                        {
                            die = rollSingleDie();
                            singles[i] += die;
                            if (die >= hitOn5) { result.totalHits++; }
                        } while(die == 6);
                    }
                }
            }
            
            //modification rule: limit possible hits to double skill, where 0 is considered 1.
            if(ModificationRules.LimitPossibleHitsToDoubleSkill)
            {
                // For example, skill 3 with edge 1 caps hits at 8, skill 0 with edge 2 caps at 5,
                // and skill 0 with edge 0 caps at 1. The cap is applied before success and glitch
                // are judged.
                int maxSkill = (skill+edge)*2;
                if(skill == 0) { maxSkill = ((edge*2)+1); }
                if(result.totalHits > maxSkill) { result.totalHits = maxSkill; }
            }
            
            //Calculate Success Results:
            int netResult = result.totalHits-threshold;
            result.netHits = netResult;
            
            // A zero threshold with no hits still fails, because at least one hit is required as
            // well as meeting the threshold.
            if ((netResult >= 0) && (result.totalHits > 0))
            {
                result.wasSuccess = true;
            }
            
            if (netResult >= 4)
            {
                result.wasCriticalSuccess = true;
            }
            
            //Calculate Glitch Results:
            if (result.ones >= (int)Math.Ceiling(dicepool*0.5))
            {
                // Reached when at least half the pool, rounded up and edge dice included, shows
                // glitch dice: 5 dice need 3, 4 dice need 2.
                result.wasGlitch = true;
                if (result.totalHits == 0) {
                    result.wasCriticalGlitch = true;
                }
            }
            
            
            return result;
        }
        
        /// <summary>
        /// Roll an opposed test (dicepool made up of one of two things against opposed parties stats & skills)
        /// </summary>
        public static TestResult rollOpposedTest(int attrA, int skillA, int edgeA, int attrB, int skillB, int edgeB, int modifiersA, int modifiersB)
        {
            TestResult result = new TestResult();
            result.type = TestResult.testType.OPPOSED;
            
            int diceA = attrA+skillA+modifiersA;
            if (skillA == 0) {diceA--;} //reduce by 1 if no skill.
            
            if (diceA <= 0)
            {
                //In general, more edge isn't going to help with this, because 0+edge is always <= 1+edge so may as well pool now, and keep the rest for later.
                //So, consider edge pierces on a net Zero dice pool..
                if (edgeA > 0) 
                {
                    diceA = 0; //this will be re-added later.
                    result.wasLongShot = true;
                }
                else
                {
                    // Only A's pool is checked at this point. If A has no dice and no edge, B wins
                    // without B's pool being looked at, and charATotalDice, charBTotalDice and
                    // netHits stay at their defaults.
                    result.wasSuccess = true; //defended successfully.
                    result.charBwins = true; //B won the "test"
                    return result;
                }
            }
            
            diceA = edgeA + diceA; //Dice pool increased by edge (can be cumulative when piercing multiple times, for some reason)
            
            int diceB = attrB+skillB+modifiersB;
            if (skillB == 0) {diceB--;} //reduce by 1 if no skill.
            
            if (diceB <= 0)
            {
                if (edgeB > 0) 
                {
                    diceB = 0; //this will be re-added later.
                    // wasLongShot is shared by both sides, so it does not say which side rolled on
                    // edge alone.
                    result.wasLongShot = true;
                }
                else
                {
                    result.wasSuccess = true; //defended successfully
                    result.charAwins = true; //A won the "test"
                    return result;
                }
            }
            
            diceB = edgeB + diceB; //Dice pool increased by edge (can be cumulative when piercing multiple times, for some reason)
            
            result.charATotalDice = diceA;
            result.charBTotalDice = diceB;
            
            // A's dice fill indexes 0 to diceA-1 and B's follow, so 3 and 4 dice use 0-2 and 3-6.
            int[] singles = new int[diceA+diceB];
            result.singleDice = singles;
            int hitsA = 0;
            int hitsB = 0;
            
            int die;
            int hitOn5 = 5; //original rules, hit on 5 or 6.
            if (ModificationRules.CountAsHitOn4) { hitOn5 = 4; } //hit on 5 or 6 is default, unless CountAsHitOn4 == true
            
            for (int i = 0; i < diceA; i++)
            {
                die = rollSingleDie();
                singles[i] = die;
                if (die >= hitOn5) { hitsA++; }
                
                //rule of 6:
                if (edgeA > 0 || ModificationRules.ApplyRuleOf6ToAllTests)
                {
                    if (die == 6) 
                    {
                        //originally, 6s would be rerolled, but this destroys the count of "ones", so instead, we do it internally.
                        //6s can have several successive rolls on top the first, so this is designed to accomodated those.
                        do 
                        {
                            die = rollSingleDie();
                            singles[i] += die;
                            
                            if (die >= hitOn5) { hitsA++; }
                        } while(die == 6);
                    }
                }
            }
            
            for (int j = diceA; j < (diceA+diceB); j++)
            {
                die = rollSingleDie();
                singles[j] = die;
                if (die >= hitOn5) { hitsB++; }
                
                if (edgeB > 0 || ModificationRules.ApplyRuleOf6ToAllTests)
                {
                    if (die == 6) 
                    {
                        //originally, 6s would be rerolled, but this destroys the count of "ones", so instead, we do it internally.
                        //6s can have several successive rolls on top the first, so this is designed to accomodated those.
                        do 
                        {
                            die = rollSingleDie();
                            singles[j] += die;
                            
                            if (die >= hitOn5) { hitsB++; }
                        } while(die == 6);
                    }
                }
            }
            
            //modification rule: limit possible hits to double skill, where 0 is considered 1.
            if(ModificationRules.LimitPossibleHitsToDoubleSkill)
            {
                int maxSkillA = (skillA+edgeA)*2;
                if(skillA == 0) { maxSkillA = ((edgeA*2)+1); }
                if(hitsA > maxSkillA) { hitsA = maxSkillA; }
                
                int maxSkillB = (skillB+edgeB)*2;
                if(skillB == 0) { maxSkillB = ((edgeB*2)+1); }
                if(hitsB > maxSkillB) { hitsB = maxSkillB; }
            }
            
            //Calculate Result
            int netResult = Math.Abs(hitsA-hitsB);
            result.netHits = netResult;
            
            // A tie is not a success and leaves both charAwins and charBwins false.
            if (netResult > 0)
            {
                result.wasSuccess = true;
            }
            
            // A critical result here needs five or more net hits, one more than in the success and
            // extended tests.
            if (netResult > 4)
            {
                result.wasCriticalSuccess = true;
            }
            
            if (hitsA > hitsB)
            {
                result.charAwins = true;
            }
            else if (hitsB > hitsA)
            {
                result.charBwins = true;
            }
            
            return result;
        }
        
        /// <summary>
        /// Roll an extended test (dice pool made of one stat & skill, repeated until target threshold achieved)
        /// </summary>
        public static TestResult rollExtendedTest(int attribute, int skill, int edge, int threshold, bool rushTheJob, int modifiers)
        {
            TestResult result = new TestResult();
            result.type = TestResult.testType.EXTENDED;
            
            int dicepool = attribute+skill+modifiers;
            if (skill == 0) {dicepool--;} //reduce by 1 if no skill.
            
            if (dicepool <= 0)
            {
                //In general, more edge isn't going to help with this, because 0+edge is always <= 1+edge so may as well pool now, and keep the rest for later.
                //So, consider edge pierces on a net Zero dice pool..
                if (edge > 0) 
                {
                    dicepool = 0; //this will be re-added later.
                    result.wasLongShot = true;
                }
                else
                {
                    return result;
                }
            }
            
            dicepool = edge + dicepool; //Dice pool increased by edge (cumulative when piercing multiple times)
            result.totalDiceRolled = dicepool;
            
            //Buying successes
            if (threshold > 0) 
            {
                
                //If threshold/value of 3 is exceeded (4 or greater) and had previously failed, you can buy successes with edge.
                //This rule may actually interfere with the larger-scale intervals, but looking at the dice pools probabilities
                //on extended tests, it seems unlikely this would be achieved with 2 intervals, and rarely with with 3. Leaving this.
                if (dicepool >= (threshold*4)) 
                {
                    result.successCanBeBought = true;
                }
            } 
            
            //Conduct single tests until threshold met (probabilistically won't be turned into an infinite loop unless a really, really exceptional case is encountered)
            int die;
            int hitOn5 = 5; //original rules, hit on 5 or 6.
            int glitchOn1 = 1; //value to count towards glitches.
            if (ModificationRules.CountAsHitOn4) { hitOn5 = 4; } //hit on 5 or 6 is default, unless CountAsHitOn4 == true
            if(ModificationRules.Count2ForGlitchWithoutSkill && skill == 0) { glitchOn1 = 2; } //usually, count 1 towards "glitches", but user setting changes this.
            
            int halfDicePool = (int)Math.Ceiling(dicepool*0.5); //Let's calculate this only once, because inside extended loops this could help, but on normal tests it is better outside.
            
            // With a threshold of 0 or below the loop never runs: zero intervals are recorded, and
            // the test counts as a success straight away.
            while (result.totalHits < threshold)
            {
                //Calculate 1 roll of the larger extended test
                int hits = 0;
                int ones = 0;
                
                result.numberOfIntervalsNeeded++;
                // Grows by one slot each interval. Array.Resize also creates the array when it is
                // still null.
                System.Array.Resize(ref result.hitsPerInterval, result.numberOfIntervalsNeeded);
                
                for (int i = 0; i < dicepool; i++)
                {
                    die = rollSingleDie();
                    
                    if (die >= hitOn5) { hits++; }
                    if (die == glitchOn1) { ones++; } //normally, 1 counts as a "fail" on glitch checks, but this can vary.
                    
                    if (rushTheJob)
                    {
                        // Rushing also counts 2s towards glitches. When glitchOn1 is already 2, a
                        // rolled 2 adds two.
                        if (die == 2) { ones++; } 
                    }
                    
                    //rule of 6:
                    if (edge > 0 || ModificationRules.ApplyRuleOf6ToAllTests)
                    {
                        if (die == 6) 
                        {
                            //originally, 6s would be rerolled, but this destroys the count of "ones", so instead, we do it internally.
                            //6s can have several successive rolls on top the first, so this is designed to accomodated those.
                            do 
                            {
                                die = rollSingleDie();
                                
                                if (die >= hitOn5) { hits++; }
                            } while(die == 6);
                        }
                    }
                }
                
                //modification rule: limit possible hits to double skill, where 0 is considered 1.
                if(ModificationRules.LimitPossibleHitsToDoubleSkill)
                {
                    // The cap limits each interval's hits, not the running total.
                    int maxSkill = (skill+edge)*2;
                    if(skill == 0) { maxSkill = ((edge*2)+1); }
                    if(hits > maxSkill) { hits = maxSkill; }
                }
                
                //single interval totals
                result.totalHits = hits+result.totalHits;
                result.hitsPerInterval[result.numberOfIntervalsNeeded-1] = hits;
                
                //Glitch Check
                if (ones >= halfDicePool)
                {
                    result.wasGlitch = true;
                    // A glitch with no hits in this interval ends the whole test at once.
                    // wasSuccess and netHits are left unset.
                    if (hits == 0) 
                    {
                        result.wasCriticalGlitch = true; //mark which type of glitch
                        return result; //stop the loop
                    }
                    else
                    {
                        // Otherwise 1-6 hits are taken off both the running total and this
                        // interval, so an interval's entry can go negative: 2 hits minus a roll of
                        // 5 stores -3.
                        int glitchRemove = rollSingleDie(); //roll a single dice!
                        result.totalHits = result.totalHits-glitchRemove; //remove the single rolled dice from the hits.
                        result.hitsPerInterval[result.numberOfIntervalsNeeded-1] = result.hitsPerInterval[result.numberOfIntervalsNeeded-1]-glitchRemove;
                        // Example: a total of 3 with a roll of 4 leaves -1, and the test ends as a
                        // failure.
                        if (result.totalHits <= 0) 
                        {
                            return result; //if dropped below 0 or 0, stop the loop (say this is a failure - though it could be counted as successful if it immediately continued in classical Shadowrun).
                        }
                    }
                }
            }
            
            //Rush the Job is between 1.5 and 2 times as fast... additional rules unclear, but assuming "1.5 to 2 times", this time it'll just straight half everything.
            if (rushTheJob)
            {
               // Rounds up: 5 intervals become 3, and 1 stays 1. hitsPerInterval keeps its full
               // length, so after this its length can exceed numberOfIntervalsNeeded.
               result.numberOfIntervalsNeeded = (int)Math.Ceiling(((float)result.numberOfIntervalsNeeded)*0.5); //half the time needed, if using "Rush The Job" flag.
            }
            
            //Calculate Success Results
            int netResult = result.totalHits-threshold;
            result.netHits = netResult;
            
            // There is no at-least-one-hit check here, because a loop that ran to the end has
            // reached the threshold.
            if (netResult >= 0)
            {
                result.wasSuccess = true;
            }
            
            if (netResult >= 4)
            {
                result.wasCriticalSuccess = true;
            }
            
            return result;
        }
        
    }
    
    /* non-source rules that are available for testing using mods */
    /// <summary>
    /// A static collection of rules that can be enabled by other programs before using the dice pool service.
    /// </summary>
    public class ModificationRules
    {
        private ModificationRules() {}
        
        /// <summary>
        /// These static fields are shared by every caller in the process and read on each roll, so
        /// a change applies to the next test.
        /// </summary>
        public static Boolean CountAsHitOn4 = false;
        public static Boolean ApplyRuleOf6ToAllTests = false;
        public static Boolean LimitPossibleHitsToDoubleSkill = false;
        public static Boolean Count2ForGlitchWithoutSkill = false;
    }
}
