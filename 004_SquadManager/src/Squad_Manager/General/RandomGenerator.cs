using System;

namespace Squad_Manager.General
{
    /// <summary> Random numbers for the NPC generator. Each instance gets its own seed, so two generators
    /// created one after another (within the same clock tick) don't produce the same sequence. </summary>
    public class RandomGenerator
    {
        private static readonly Random seeder = new Random(Guid.NewGuid().GetHashCode());
        private static int lastSeed;

        private Random rng;
        private bool hasSpareDeviate;
        private double spareDeviate;

        public RandomGenerator()
        {
            // Seeds come from one shared generator under a lock. A seed equal to the previous one
            // is drawn again, so two consecutive instances never start from the same seed.
            int seed;
            lock (seeder)
            {
                do
                {
                    seed = seeder.Next();
                } while (seed == lastSeed);
                lastSeed = seed;
            }
            rng = new Random(seed);
        }

        /// <summary> Uniformly distributed integer in [min, max) </summary>
        public int UniformInt(int min, int max)
        {
            return rng.Next(min, max);
        }

        /// <summary> Uniformly distributed double in [min, max) </summary>
        public double UniformDeviate(double min, double max)
        {
            return min + rng.NextDouble() * (max - min);
        }

        /// <summary> Standard normal deviate (mean 0, variance 1), polar Box-Muller method </summary>
        public double NormalDeviate()
        {
            if (hasSpareDeviate)
            {
                hasSpareDeviate = false;
                return spareDeviate;
            }
            double u, v, s;
            do
            {
                u = 2.0 * rng.NextDouble() - 1.0;
                v = 2.0 * rng.NextDouble() - 1.0;
                s = u * u + v * v;
            } while (s >= 1.0 || s == 0.0);
            double factor = Math.Sqrt(-2.0 * Math.Log(s) / s);
            // Each accepted pair yields two independent deviates. The second is kept for the next
            // call, so every other call makes no draws.
            spareDeviate = v * factor;
            hasSpareDeviate = true;
            return u * factor;
        }
    }
}
