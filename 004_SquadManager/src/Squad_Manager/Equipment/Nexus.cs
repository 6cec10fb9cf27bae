/*
 * A matrix node that also carries an ARC setting, which the constructor sets to Nothing.
 * generateValues rolls each of the four node stats around the given rank and derives the persona
 * limit, processor limit and ARC from those rolls.
 */
using System;
using DicePoolServiceProvider;

namespace Squad_Manager.Equipment
{
    public class Nexus : MatrixNode
    {
        #region --- C O N S T R U C T I O N ---
        /**
         * Creates a new Nexus.
         */
        public Nexus() : base()
        {
            arc = ARCType.Nothing;
        }
        #endregion


        #region --- F U N C T I O N A L I T Y ---
        /// <summary>
        /// generateValues casts die results straight to this enum, so reordering its members
        /// changes which ARC each roll gives.
        /// </summary>
        public enum ARCType : byte
        {
            Nothing, LaunchIC, SecurityHacker, TerminateConnection, ShutDown, Random
        }

        public override void generateValues(int rank)
        {
            // Each stat is rank + (die + 1) / 2 - 2, kept between 1 and 6. For example, rank 4
            // with a die of 5 gives 4 + 3 - 2 = 5, and with a die of 1 gives 3.
            int rTemp = rank + ((DicePool.rollSingleDie() + 1) / 2) - 2, rVal;
            rVal = (rTemp <= 0) ? 1 : ((rTemp >= 6) ? 6 : rTemp);
            Response = (uint)rVal;

            rTemp = rank + ((DicePool.rollSingleDie() + 1) / 2) - 2;
            rVal = (rTemp <= 0) ? 1 : ((rTemp >= 6) ? 6 : rTemp);
            Signal = (uint)rVal;

            rTemp = rank + ((DicePool.rollSingleDie() + 1) / 2) - 2;
            rVal = (rTemp <= 0) ? 1 : ((rTemp >= 6) ? 6 : rTemp);
            System = (uint)rVal;

            rTemp = rank + ((DicePool.rollSingleDie() + 1) / 2) - 2;
            rVal = (rTemp <= 0) ? 1 : ((rTemp >= 6) ? 6 : rTemp);
            Firewall = (uint)rVal;

            // Three personas per System point, so System 5 allows 15.
            PersonaLimit = System * 3;

            // (Response + die - 1) * 5, kept between 10 and 50. For example, Response 5 with a die
            // of 3 gives 35.
            rTemp = (int)(Response + DicePool.rollSingleDie() - 1) * 5;
            rVal = (rTemp < 10) ? 10 : ((rTemp >= 50) ? 50 : rTemp);
            ProcessorLimit = (uint)rVal;

            rVal = DicePool.rollSingleDie();
            // A 6 is turned into 3, so rolls of 3 and 6 both give TerminateConnection, while 1, 2,
            // 4 and 5 give LaunchIC, SecurityHacker, ShutDown and Random.
            rVal = rVal >= 6 ? 3 : rVal;
            arc = (ARCType)rVal;
        }
        #endregion


        #region --- G E T T E R  /  S E T T E R ---
        public ARCType ARC
        {
            get { return this.arc; }
            set { this.arc = value; }
        }
        #endregion


        #region --- M E M B E R S ---
        private ARCType arc;
        #endregion
    }
}
