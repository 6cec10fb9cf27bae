/*
 * Runs DicePool's success, opposed and extended tests many times and checks each result against
 * the single dice it returned, so hits, net hits, glitches and winners are recounted rather than
 * trusted. Outcomes that depend on chance are covered by looping and collecting flags, then
 * asserting that every expected kind of outcome turned up at least once. The house rules are
 * static switches on ModificationRules that every test shares. Dispose switches them off after
 * each test, and with parallel runs disabled, a rule one test turns on cannot change another
 * test's rolls.
 */
using System;
using System.Linq;
using DicePoolServiceProvider;
using Xunit;

// libgdiplus and the Windows Forms of Mono are not safe to use from parallel test threads
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    [Collection("DicePool")]
    public class DicePoolTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test and disposes it afterwards, so these resets
        /// run even when a house-rule test fails halfway.
        /// </summary>
        public void Dispose()
        {
            ModificationRules.CountAsHitOn4 = false;
            ModificationRules.ApplyRuleOf6ToAllTests = false;
            ModificationRules.LimitPossibleHitsToDoubleSkill = false;
            ModificationRules.Count2ForGlitchWithoutSkill = false;
        }

        // hits of one die, rerolled sixes summed into it: every 6 is a hit, then the last roll
        static int plainHits(int[] dice, int hitOn) { return dice.Count(d => d >= hitOn); }

        [Fact]
        public void SuccessTestCountsHitsThresholdAndGlitches()
        {
            // Each flag records that one kind of outcome happened; with 3 dice, 2000 rolls make
            // all four very likely to appear.
            bool glitch = false, critical = false, success = false, failure = false;
            for (int n = 0; n < 2000; n++)
            {
                // The first two arguments give the 3 dice rolled, and the third is the threshold
                // that net hits are counted against.
                TestResult r = DicePool.rollSuccessTest(2, 1, 2, 0, 0);
                Assert.Equal(TestResult.testType.SUCCESS, r.type);
                Assert.Equal(3, r.totalDiceRolled);
                Assert.All(r.singleDice, d => Assert.InRange(d, 1, 6));
                // A hit is a die showing 5 or 6 here, because no rule lowers the hit number.
                int hits = plainHits(r.singleDice, 5), ones = r.singleDice.Count(d => d == 1);
                Assert.Equal(hits, r.totalHits);
                // Net hits can be negative: no hits against threshold 2 gives -2.
                Assert.Equal(hits - 2, r.netHits);
                Assert.Equal(hits >= 2, r.wasSuccess);
                // With 3 dice the test expects two or more ones to be a glitch, and a glitch with
                // no hit at all to be a critical one.
                Assert.Equal(ones >= 2, r.wasGlitch);
                Assert.Equal(ones >= 2 && hits == 0, r.wasCriticalGlitch);
                glitch |= r.wasGlitch && !r.wasCriticalGlitch; critical |= r.wasCriticalGlitch;
                success |= r.wasSuccess; failure |= !r.wasSuccess;
            }
            Assert.True(glitch && critical && success && failure);
        }

        [Fact]
        public void SuccessTestWithoutSkillOrDice()
        {
            // no skill: one die less; nothing left and no edge: no roll at all
            Assert.Equal(2, DicePool.rollSuccessTest(3, 0, 0, 0, 0).totalDiceRolled);
            // With arguments 1 and 0 the pool drops to 0 dice, so nothing is rolled, the dice
            // array stays null and the test fails.
            TestResult none = DicePool.rollSuccessTest(1, 0, 1, 0, 0);
            Assert.Null(none.singleDice);
            Assert.False(none.wasSuccess);
            // edge pierces an empty pool: a long shot with the edge dice only
            TestResult longShot = DicePool.rollSuccessTest(1, 0, 0, 2, -3);
            Assert.True(longShot.wasLongShot);
            Assert.Equal(2, longShot.totalDiceRolled);
            // One die more in the first argument switches buying the success from unavailable to
            // available at threshold 2.
            Assert.True(DicePool.rollSuccessTest(4, 4, 2, 0, 0).successCanBeBought);
            Assert.False(DicePool.rollSuccessTest(3, 4, 2, 0, 0).successCanBeBought);
        }

        [Fact]
        public void EdgeAddsDiceAndRerollsSixes()
        {
            bool rerolled = false;
            for (int n = 0; n < 300; n++)
            {
                TestResult r = DicePool.rollSuccessTest(3, 3, 0, 2, 0);
                // The 8 dice are 3 + 3 plus the 2 edge dice.
                Assert.Equal(8, r.totalDiceRolled);
                // a die holds the sum of its rolls: each 6 is a hit, the last roll is a hit on 5
                int hits = r.singleDice.Sum(d => d / 6 + (d % 6 >= 5 ? 1 : 0));
                Assert.Equal(hits, r.totalHits);
                // A value above 6 can only come from a reroll, so this shows that edge rerolled
                // sixes at least once in 300 rolls.
                rerolled |= r.singleDice.Any(d => d > 6);
            }
            Assert.True(rerolled);
            // Without edge nothing is rerolled, so every die stays within 1 to 6.
            for (int n = 0; n < 300; n++)
                Assert.All(DicePool.rollSuccessTest(3, 3, 0, 0, 0).singleDice, d => Assert.InRange(d, 1, 6));
        }

        [Fact]
        public void HouseRulesChangeHitsGlitchesAndLimits()
        {
            ModificationRules.CountAsHitOn4 = true;
            ModificationRules.Count2ForGlitchWithoutSkill = true;
            for (int n = 0; n < 300; n++)
            {
                // Arguments 4 and 0 roll 3 dice; with the rule set, hits count from 4 up, and twos
                // are counted in the ones field.
                TestResult r = DicePool.rollSuccessTest(4, 0, 0, 0, 0);
                Assert.Equal(plainHits(r.singleDice, 4), r.totalHits);
                Assert.Equal(r.singleDice.Count(d => d == 2), r.ones);
            }
            ModificationRules.CountAsHitOn4 = false;
            ModificationRules.LimitPossibleHitsToDoubleSkill = true;
            int most = 0;
            for (int n = 0; n < 300; n++)
                most = Math.Max(most, DicePool.rollSuccessTest(12, 1, 0, 0, 0).totalHits);
            Assert.Equal(2, most);
            // Turning on the rule of six makes sixes reroll without edge, which the values above 6
            // show.
            ModificationRules.ApplyRuleOf6ToAllTests = true;
            ModificationRules.LimitPossibleHitsToDoubleSkill = false;
            bool rerolled = false;
            for (int n = 0; n < 100; n++)
                rerolled |= DicePool.rollSuccessTest(6, 2, 0, 0, 0).singleDice.Any(d => d > 6);
            Assert.True(rerolled);
        }

        [Fact]
        public void OpposedTestNamesTheWinner()
        {
            bool a = false, b = false, tie = false;
            for (int n = 0; n < 1000; n++)
            {
                // Side A rolls 3 dice and side B 2; singleDice holds A's dice first and then B's,
                // which is how the hits are split below.
                TestResult r = DicePool.rollOpposedTest(2, 1, 0, 1, 1, 0, 0, 0);
                Assert.Equal(3, r.charATotalDice);
                Assert.Equal(2, r.charBTotalDice);
                int hitsA = plainHits(r.singleDice.Take(3).ToArray(), 5), hitsB = plainHits(r.singleDice.Skip(3).ToArray(), 5);
                // Net hits are the absolute difference of the two sides' hits, and a tie names no
                // winner and counts as no success.
                Assert.Equal(Math.Abs(hitsA - hitsB), r.netHits);
                Assert.Equal(hitsA > hitsB, r.charAwins);
                Assert.Equal(hitsB > hitsA, r.charBwins);
                Assert.Equal(hitsA != hitsB, r.wasSuccess);
                a |= r.charAwins; b |= r.charBwins; tie |= hitsA == hitsB;
            }
            Assert.True(a && b && tie);
            // a side without dice loses at once
            TestResult noB = DicePool.rollOpposedTest(3, 2, 0, 1, 0, 0, 0, 0);
            Assert.True(noB.charAwins && noB.wasSuccess);
            Assert.Null(noB.singleDice);
            TestResult noA = DicePool.rollOpposedTest(0, 0, 0, 3, 2, 0, 0, 0);
            Assert.True(noA.charBwins && !noA.charAwins);
        }

        [Fact]
        public void ExtendedTestRollsIntervalsUntilTheThreshold()
        {
            for (int n = 0; n < 100; n++)
            {
                // The fourth argument, 6, is the threshold for the summed hits, and each interval
                // adds one entry to hitsPerInterval.
                TestResult r = DicePool.rollExtendedTest(5, 5, 0, 6, false, 0);
                Assert.Equal(TestResult.testType.EXTENDED, r.type);
                Assert.Equal(r.numberOfIntervalsNeeded, r.hitsPerInterval.Length);
                Assert.Equal(r.hitsPerInterval.Sum(), r.totalHits);
                Assert.Equal(r.totalHits >= 6, r.wasSuccess);
                // The test stops either by reaching the threshold or on a glitch, so a result that
                // is neither fails.
                Assert.True(r.wasSuccess || r.wasGlitch);
            }
        }

        [Fact]
        public void ExtendedTestStopsOnACriticalGlitch()
        {
            // one die: a 1 is always a critical glitch, which ends the test before the threshold
            bool seen = false;
            for (int n = 0; n < 200 && !seen; n++)
            {
                // Arguments 1 and 1 with -1 leave one die, so the threshold of 10 is only reached
                // slowly and a critical glitch is likely to come first.
                TestResult r = DicePool.rollExtendedTest(1, 1, 0, 10, false, -1);
                if (!r.wasCriticalGlitch)
                    continue;
                seen = true;
                Assert.False(r.wasSuccess);
                Assert.True(r.totalHits < 10);
                // The interval that ended the test scored no hit.
                Assert.Equal(0, r.hitsPerInterval[r.numberOfIntervalsNeeded - 1]);
            }
            Assert.True(seen);
        }
    }
}
