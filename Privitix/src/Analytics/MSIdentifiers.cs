using System;

namespace Garsatra.Analytics
{
    /// <summary>
    /// The identifiers and timestamps that the statistics carry.
    /// </summary>
    public static class MSIdentifiers
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static int unixTime()
        {
            return (int)(DateTime.UtcNow - Epoch).TotalSeconds;
        }

        /// <summary>
        /// A new random identifier, e.g. "0f8fad5b-d9cb-469f-a165-70867728950e".
        /// </summary>
        public static string uuid()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
