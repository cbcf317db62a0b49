/*
 * Supplies a per-user client identifier, computed once and cached in a static field. The getter
 * tries its sources in order: the cid file, then a new GUID written to that file, then
 * MSIdentifiers.uuid(), and finally the literal UNDEFINED. Each step runs only while clientId is
 * still null, and each one turns its own failure into null so the next source gets a chance.
 */
using Garsatra.Analytics;
using Garsatra.Logs;
using System;
using System.IO;

namespace Garsatra.GoogleAnalytics.NET
{
    public static class GoogleAnalyticsId
    {
        public static string ClientId
        {
            get
            {
                if (clientId == null)
                {
                    FillClientIdFromFile();
                }

                if (clientId == null)
                {
                    CreateClientId();
                }

                if (clientId == null)
                {
                    CreateFromLegacyAnalytics();
                }

                if (clientId == null)
                {
                    // The fallback is cached too, so later reads return it without retrying the
                    // earlier sources.
                    clientId = "UNDEFINED";
                }

                return clientId;
            }
        }

        private static string clientId;

        private static void FillClientIdFromFile()
        {
            try
            {
                clientId = ReadFromFile();
            }
            catch (FileNotFoundException)
            {
                clientId = null;
            }
            catch (Exception e)
            {
                clientId = null;
                Logger.Instance.WriteExceptionToLog("GoogleAnalyticsID.FillClientIdFromFile", e);
            }
        }

        private static void CreateClientId()
        {
            try
            {
                // A GUID is created only when no cid file exists; if the file exists but could not
                // be read, this step leaves clientId null and the legacy source is tried.
                if (!File.Exists(FormFilePath()))
                {
                    Guid newGuid = Guid.NewGuid();
                    // The file is written before the field is set, so a failed write leaves
                    // clientId null rather than holding a GUID that was never saved.
                    WriteToFile(newGuid.ToString());
                    clientId = newGuid.ToString();
                }
            }
            catch (Exception e)
            {
                clientId = null;
                Logger.Instance.WriteExceptionToLog("GoogleAnalyticsID.CreateClientId", e);
            }
        }

        private static void CreateFromLegacyAnalytics()
        {
            try
            {
                clientId = MSIdentifiers.uuid();
            }
            catch (Exception e)
            {
                clientId = null;
                Logger.Instance.WriteExceptionToLog("GoogleAnalyticsID.CreateFromLegacyAnalytics", e);
            }
        }

        private static string ReadFromFile()
        {
            using (StreamReader sr = new StreamReader(FormFilePath()))
            {
                return sr.ReadToEnd();
            }
        }

        private static void WriteToFile(string id)
        {
            using (StreamWriter sw = new StreamWriter(FormFilePath()))
            {
                sw.Write(id);
            }
        }

        private static string FormFilePath()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garsatra");
            EnsureFolderExists(folder);
            return Path.Combine(folder, "cid");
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
