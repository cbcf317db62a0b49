/*
 * Saves a frame rectangle as one line of four space-separated decimal numbers in Filter.cfg,
 * inside a Garsatra folder under the APPDATA directory, and creates the folder when needed. For
 * example, (10, 20, 640, 480) becomes 10 20 640 480, and StreamWriter replaces any existing file.
 * Any exception, including Path.Combine throwing when APPDATA is missing, is logged and returns
 * false; true is returned only after the file is written and closed.
 */
using System;
using System.IO;
using System.Text;
using Garsatra.Logs;

namespace Garsatra.Streaming
{
    public static class ConfigWriter
    {
        /// <summary>
        /// Writes desired frame size and position to Filter.cfg in the application data folder
        /// </summary>
        public static bool Write(Int16 pixelLeft, Int16 pixelTop, Int16 pixelWidth, Int16 pixelHeight)
        {
            bool success = false;

            try
            {
                String appDataPath = Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), "Garsatra");

                if (!Directory.Exists(appDataPath))
                {
                    Directory.CreateDirectory(appDataPath);
                }

                String settingsPath = Path.Combine(appDataPath, "Filter.cfg");

                using (StreamWriter writer = new StreamWriter(settingsPath))
                {
                    writer.Write((Int32)pixelLeft);
                    writer.Write(' ');
                    writer.Write((Int32)pixelTop);
                    writer.Write(' ');
                    writer.Write((Int32)pixelWidth);
                    writer.Write(' ');
                    writer.Write((Int32)pixelHeight);
                }


                success = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("ConfigWriter.Write", ex);
            }

            return success;
        }

        private static void WriteToFile(FileStream stream, Int16 value)
        {
            byte[] valueBytes = BitConverter.GetBytes(value);
            stream.Write(valueBytes, 0, valueBytes.Length);
        }
    }
}
