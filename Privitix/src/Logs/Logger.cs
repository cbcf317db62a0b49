/*
 * Each entry becomes one timestamped, tab-separated line, appended to the errors file for
 * exceptions and to the activity file for messages. One lock covers both appending and reading, so
 * within this process a read never sees a half-written line. A file over the size limit is deleted
 * just before the next append. Reading returns the file HTML-encoded, with line breaks turned into
 * br tags.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Garsatra.Logs
{
    /// <summary>
    /// Writes the program's activity and errors to two files in %LOCALAPPDATA%\Garsatra\Logs and
    /// reads them back for feedback. It never throws: a failed write is dropped.
    /// </summary>
    public class Logger
    {
        private const string AppFolder = "Garsatra";
        private const string LogsFolder = "Logs";
        private const string ActivityFile = "activity.log";
        private const string ErrorsFile = "errors.log";
        /// <summary>
        /// A file that grows past this size is started again, so feedback never carries megabytes.
        /// </summary>
        private const long MaxFileLength = 512 * 1024;

        /// <summary>
        /// The single instance is built when the class is first used, so every caller shares one
        /// lock.
        /// </summary>
        private static readonly Logger instance = new Logger();
        private readonly object sync = new object();

        public static Logger Instance
        {
            get { return instance; }
        }

        public void WriteExceptionToLog(string where, Exception ex)
        {
            Write(EntryType.Exception, where, ex == null ? "null" : ex.ToString());
        }

        public void WriteMessageToLog(string where, string text)
        {
            Write(EntryType.Message, where, text);
        }

        /// <summary>
        /// The activity log as HTML text, one entry a line.
        /// </summary>
        public string ReadActivity()
        {
            return Read(ActivityFile);
        }

        public string ReadErrors()
        {
            return Read(ErrorsFile);
        }

        private void Write(EntryType type, string where, string text)
        {
            try
            {
                // The fields are time, entry type, where and text. An exception's text can hold
                // line breaks, so one entry may span several lines.
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}", DateTime.Now, type, where, text);
                lock (sync)
                {
                    Directory.CreateDirectory(LogDirectory);
                    string path = Path.Combine(LogDirectory, type == EntryType.Exception ? ErrorsFile : ActivityFile);
                    // The check runs before appending and uses >, so a file can end up one line
                    // past the limit, and a file of exactly 524288 bytes is kept.
                    if (File.Exists(path) && new FileInfo(path).Length > MaxFileLength)
                        File.Delete(path);
                    File.AppendAllText(path, line + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch
            {
            }
        }

        private string Read(string fileName)
        {
            try
            {
                string path = Path.Combine(LogDirectory, fileName);
                string text;
                lock (sync)
                {
                    if (!File.Exists(path))
                        return string.Empty;
                    text = File.ReadAllText(path, Encoding.UTF8);
                }
                // Encoding comes first so the br tags added afterwards are not escaped themselves.
                return WebUtility.HtmlEncode(text).Replace(Environment.NewLine, "<br/>");
            }
            catch
            {
                // A missing file and a failed read both give an empty string.
                return string.Empty;
            }
        }

        private static string LogDirectory
        {
            // The path is built again on each access: Garsatra\Logs under the local application
            // data folder.
            get { return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppFolder), LogsFolder); }
        }
    }
}
