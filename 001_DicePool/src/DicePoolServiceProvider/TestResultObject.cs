using System;

namespace DicePoolServiceProvider
{
    /// <summary>
    /// The result object of a dice pool test, containing metainformation about the test and the number of hits etc.
    /// </summary>
    public class TestResult
    {
        //Types of dice pool...
        public enum testType {EXTENDED=3, OPPOSED=2, SUCCESS=1, NONE=0};

        //Single dice results (a 6 with rerolls holds the sum of its rolls)
        public int[] singleDice;

        public int totalDiceRolled;

        //Hits minus threshold
        public int netHits;

        //Number of 1s rolled (or 2 if appropriate modifier is applied)
        public int ones;

        //total number of hits
        public int totalHits;

        //results of testing given the above parameters
        public bool wasGlitch;
        public bool wasCriticalGlitch;
        public bool wasSuccess;
        public bool wasCriticalSuccess;

        //Dice pool at least four times the threshold
        public bool successCanBeBought;

        //Edge pierced this
        public bool wasLongShot;

        //who won an opposed test
        public bool charAwins;
        public bool charBwins;

        //More Data
        public int charATotalDice;
        public int charBTotalDice;

        //Extended test data
        public int numberOfIntervalsNeeded;
        public int[] hitsPerInterval;

        /// <summary>
        /// The enum values are set explicitly, so reordering the members does not change their
        /// integer values.
        /// </summary>
        public testType type;

        public TestResult()
        {
            // Both arrays start as null rather than empty, so code reading a result must check for
            // null before indexing or taking a length.
            this.singleDice = null;
			this.totalDiceRolled = 0;
			this.netHits = 0;
			this.ones = 0;
			this.totalHits = 0;
			this.wasGlitch = false;
			this.wasCriticalGlitch = false;
			this.wasSuccess = false;
			this.wasCriticalSuccess = false;
			this.successCanBeBought = false;
			this.wasLongShot = false;
			this.charAwins = false;
			this.charBwins = false;
			this.charATotalDice = 0;
			this.charBTotalDice = 0;
			this.numberOfIntervalsNeeded = 0;
			this.hitsPerInterval = null;
			// NONE (0) marks a result that no test has filled in yet, and it matches the enum's
			// default value.
			this.type = testType.NONE;
        }
    }

}
