using System;
using System.IO;

namespace Garsatra.Files
{
    public class FileTitle
    {
        public string Name { get; set; }
        public DateTime Date { get; private set; }

        public FileTitle(string pictureName, DateTime dateTime)
        {
            Name = pictureName;
            Date = dateTime;
        }
        
        /// <summary>
        /// The name followed by the date, such as "shot 2024-01-31 09.30.00".
        /// </summary>
        public string ToFileName()
        {
            return CleanFileName(Name + Date.ToString(" yyyy-MM-dd HH.mm.ss", System.Globalization.CultureInfo.InvariantCulture));
        }

        public string ToPureNameWithoutDate()
        {
            return CleanFileName(Name);
        }


        /// <summary>
        /// Replaces the characters invalid in file names, and '/', '\' and ':' on every system,
        /// with '_'. Example: "a/b:c" becomes "a_b_c".
        /// </summary>
        public static string CleanFileName(string fname)
        {
            foreach (var invalidPathChar in Path.GetInvalidFileNameChars())
            {
                fname = fname.Replace(invalidPathChar, '_');
            }

            fname = fname.Replace('/', '_');
            fname = fname.Replace('\\', '_');
            fname = fname.Replace(':', '_');

            return fname;
        }
    }
}
