/*
 * Picks random lowercase letters or digits from a 36-character palette, using the cryptographic
 * provider and falling back to the clock-seeded one if constructing it throws.
 */
namespace Garsatra.New.TemplateGenerator {
    internal class Randomizer : IRandomizer {
        private static string palette = "abcdefghijklmnopqrstuvwxyz0123456789";
        private static int maxValue = palette.Length;
        private IRandomNumberProvider provider;

        public Randomizer() {
            Randomizer.maxValue = Randomizer.palette.Length;
            try {
                provider = new CryptoNumberProvider();
            } catch {
                provider = new LinearNumberProvider();
            }
        }

        public char GetRandomLetterOrDigit() {
            // For limit 36 the provider yields 0 to 35, a valid palette index.
            int number = provider.GetRandomNumber(maxValue);
            return palette[number];
        }
    }
}
