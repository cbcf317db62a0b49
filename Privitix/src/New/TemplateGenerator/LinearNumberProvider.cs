/*
 * Fallback random source using System.Random seeded from the clock ticks, returning values from
 * zero up to the limit, exclusive.
 */
using System;

namespace Garsatra.New.TemplateGenerator {
    internal class LinearNumberProvider : IRandomNumberProvider {
        private Random random;

        public LinearNumberProvider() {
            random = new Random((int)DateTime.Now.Ticks);
        }

        public int GetRandomNumber(int upperLimit) {
            return random.Next(upperLimit);
        }
    }
}
