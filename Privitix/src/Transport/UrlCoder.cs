/*
 * Thin null-checking wrappers over Uri percent-escaping; for example, a space is encoded as %20.
 */
using System;

namespace Garsatra.Transport
{
    class UrlCoder
    {
        public static string Encode(string lineToEncode)
        {
            if (lineToEncode == null)
                throw new ArgumentNullException("lineToEncode", "lineToEncode mustn't be null");

            return Uri.EscapeDataString(lineToEncode);
        }

        public static string Decode(string lineToDecode)
        {
            if (lineToDecode == null)
                throw new ArgumentNullException("lineToDecode", "lineToDecode mustn't be null");

            // Plus signs become spaces before unescaping, so "a+b" decodes to "a b" while "%2B"
            // still yields a literal '+'.
            return Uri.UnescapeDataString(lineToDecode.Replace('+', ' '));
        }
    }
}
