/*
 * Persists an array of analytics items as JSON in a file named ga, inside an application folder
 * under the user's local application-data directory, and creates that folder on demand.
 */
using Garsatra.Logs;
using Newtonsoft.Json;
using System;
using System.IO;

namespace Garsatra.GoogleAnalytics.NET
{
    public static class GoogleAnalyticsFile
    {
        public static void SaveToFile(GoogleAnalyticsItem[] items)
        {
            try
            {
                // Each save replaces the whole file; write or serialization errors are logged and
                // nothing is thrown.
                using (StreamWriter sw = new StreamWriter(FormPathToFile()))
                {
                    sw.Write(JsonConvert.SerializeObject(items));
                }
            }
            catch (Exception e)
            {
                Logger.Instance.WriteExceptionToLog("GoogleAnalytics.SaveToFile", e);
            }
        }

        public static GoogleAnalyticsItem[] ReadFromFile()
        {
            GoogleAnalyticsItem[] items;
            try
            {
                using (StreamReader sr = new StreamReader(FormPathToFile()))
                {
                    items = JsonConvert.DeserializeObject<GoogleAnalyticsItem[]>(sr.ReadToEnd());
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing file or malformed JSON, yields null instead of
                // an exception, so callers must check for null.
                items = null;
                Logger.Instance.WriteExceptionToLog("GoogleAnalyticsFile.ReadFromFile", e);
            }

            return items;
        }

        private static string FormPathToFile()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garsatra");
            EnsureFolderExists(folder);
            return Path.Combine(folder, "ga");
        }

        private static void EnsureFolderExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
