using System;
using System.IO;
using System.Text;
using Garsatra.Logs;

namespace Garsatra.AppDataExchange
{
    /// <summary>
    /// The links handed from a second start to the running copy, one file each in
    /// %LOCALAPPDATA%\Garsatra\Exchange, named by kind and number. A file is read once: reading
    /// deletes it.
    /// </summary>
    public static class ResponseManager
    {
        public static string Folder
        {
            get { return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garsatra"), "Exchange"); }
        }

        /// <summary>
        /// Stores the text under the first free number (from 1) and returns that number.
        /// </summary>
        public static int Write(ExchangeKind kind, string text)
        {
            Directory.CreateDirectory(Folder);
            for (int number = 1; ; number++)
            {
                string path = PathOf(kind, number);
                try
                {
                    // CreateNew fails on a taken number, so two starts at once never share a file.
                    using (var writer = new StreamWriter(new FileStream(path, FileMode.CreateNew), Encoding.UTF8))
                        writer.Write(text);
                    return number;
                }
                catch (IOException) when (File.Exists(path))
                {
                }
            }
        }

        /// <summary>
        /// The text stored under the number, or "" when there is none.
        /// </summary>
        public static string Read(ExchangeKind kind, int number)
        {
            string path = PathOf(kind, number);
            try
            {
                string text = File.ReadAllText(path, Encoding.UTF8);
                File.Delete(path);
                return text;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("ResponseManager.Read", ex);
                return "";
            }
        }

        private static string PathOf(ExchangeKind kind, int number)
        {
            return Path.Combine(Folder, kind + "." + number);
        }
    }

    /// <summary>
    /// The garsatra:// link of a /resnap start.
    /// </summary>
    public static class ResnapResponseManager
    {
        public static string ReadResnapResponse(int fileNumber)
        {
            return ResponseManager.Read(ExchangeKind.Resnap, fileNumber);
        }
    }

    /// <summary>
    /// The privitix: link of a /msnapscheme start.
    /// </summary>
    public static class PrivitixResponseManager
    {
        public static string ReadPrivitixResponse(int fileNumber)
        {
            return ResponseManager.Read(ExchangeKind.PrivitixScheme, fileNumber);
        }
    }
}
