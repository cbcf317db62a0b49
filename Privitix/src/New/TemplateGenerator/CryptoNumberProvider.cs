/*
 * Draws random numbers below a limit from the system cryptographic generator, refilling one reused
 * four-byte buffer on every call.
 */
using System;
using System.Security.Cryptography;

namespace Garsatra.New.TemplateGenerator {
    internal class CryptoNumberProvider : IRandomNumberProvider {
        private RNGCryptoServiceProvider generator;
        private byte[] buffer;

        public CryptoNumberProvider() {
            generator = new RNGCryptoServiceProvider();
            buffer = new byte[4];
        }

        public int GetRandomNumber(int upperLimit) {
            generator.GetBytes(buffer);
            // The remainder keeps the sign of the raw value, so Abs folds negatives: -7 % 36 gives
            // -7, returned as 7; a zero limit throws.
            return Math.Abs(BitConverter.ToInt32(buffer,0) % upperLimit);
        }
    }
}
