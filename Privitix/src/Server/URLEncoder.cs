/*
 * Percent-encodes a string, keeping only ASCII letters, digits and -_.~ as they are.
 */
using System.Text;

namespace Garsatra.Server
{
    internal class URLEncoder
    {
        const string allowedChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_.~";

        public static string EncodeString(string line)
        {
            var builder = new StringBuilder();

            foreach (var ch in line)
            {
                // Any other char is converted to UTF-8, and each byte is written as %XX in
                // upper-case hex, so a space becomes %20 and é becomes %C3%A9.
                if (allowedChars.Contains(ch.ToString()))
                {
                    builder.Append(ch);
                }
                else
                {
                    var bytes = System.Text.Encoding.UTF8.GetBytes(new char[] { ch });

                    foreach (byte b in bytes)
                    {
                        builder.Append(string.Format("%{0:X2}", b));
                    }
                }
            }

            return builder.ToString();
        }
    }
}
