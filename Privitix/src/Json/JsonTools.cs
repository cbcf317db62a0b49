/*
 * Converts between JSON text and .NET objects through Newtonsoft.Json. getJSONResponses reads a
 * whole stream as UTF-8 and parses it into a string-keyed dictionary, giving null instead of
 * throwing on failure; getJSONString serializes any object.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Garsatra.Json
{
    public static class JsonTools
    {
        public static Dictionary<string, object> getJSONResponses(Stream responseStream)
        {
            Dictionary<string, object> obj = null;
            // Any exception, whether from reading the stream or from parsing, leaves the result
            // null, so callers must null-check.
            try
            {
                obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(readStream(responseStream));
            }
            catch
            {
                obj = null;
            }

            return obj;
        }

        private static string readStream(Stream stream)
        {
            byte[] buffer = new byte[256];
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(256)];
            // A single Decoder is kept across reads so that a multi-byte UTF-8 character split
            // between two 256-byte chunks is held over and emitted whole with the next chunk.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            int read;
            string result = "";
            read = stream.Read(buffer, 0, 256);
            while (read > 0)
            {
                int count = decoder.GetChars(buffer, 0, read, chars, 0);
                string portion = new string(chars, 0, count);
                result += portion;

                read = stream.Read(buffer, 0, 256);
            }

            return result;
        }

        public static string getJSONString(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
