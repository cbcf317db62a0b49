/*
 * Collects a string to sign through chained Append and AppendNewLine calls. GetSignature then
 * returns the Base64 text of an HMAC-SHA1 over its UTF-8 bytes, keyed with the UTF-8 bytes of key.
 */
using System.Text;
using System.Security.Cryptography;
using System;

namespace Garsatra.Transport.S3
{
    class AmazonSignature
    {
        private StringBuilder builder = new StringBuilder();

        public AmazonSignature()
        {
        }

        public AmazonSignature Append(string item)
        {
            builder.Append(item);
            return this;
        }

        public AmazonSignature AppendNewLine()
        {
            // Appends a bare line feed, not the platform newline, so the signed bytes are the same
            // on every OS.
            builder.Append("\n");
            return this;
        }

        public string GetSignature(string key)
        {
            HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key));
            string stringToSign = builder.ToString();

            byte[] hmacBytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign));
            return Convert.ToBase64String(hmacBytes);
        }
    }
}
