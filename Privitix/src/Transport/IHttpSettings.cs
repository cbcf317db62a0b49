/*
 * Applies settings for a given address to an outgoing web request passed by reference.
 */
using System.Net;

namespace Garsatra.Transport {
    interface IHttpSettings {
        void ApplySettings(string address, ref HttpWebRequest request);
    }
}
