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
        /// The name template of the settings filled with the name and the date, such as
        /// "shot 2024-01-31 09.30.00", so that pictures with the same name keep apart.
        /// </summary>
        public string ToFileName()
        {
            return CleanFileName(Native.NameFormatter.FileName(Name, Date));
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
