/*
 * Saves a bitmap into the folder set as AlwaysSaveFolder in the settings, with a PNG or JPEG saver
 * chosen from the file format setting. SaveFile first has PrepareFilePath build the target path,
 * and only calls a saver when that succeeds; otherwise it returns false.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Garsatra.AppSettings;
using Garsatra.Language;
using Garsatra.Notifications;

namespace Garsatra.Files
{
    public class AutoSaveFile
    {
       
        public static bool SaveFile(BitmapSource source, string fileName, bool fromEditor)
        {                       
            bool result = false;
            string pathToSave;

            if (PrepareFilePath(fileName, out pathToSave))
            {                
                FileSaver fileSaver;
                // Only index 1 selects JPEG; every other value, including an unexpected one, falls
                // back to PNG.
                if (SettingsManager.Instance.FileFormatIndex != 1)
                {
                    fileSaver = new PNGfileSaver();
                }
                else
                {
                    fileSaver = new JPGfileSaver();
                }
                result = fileSaver.Save(source, pathToSave, fromEditor);
            }

            return result;
        }
        
        /// <summary>
        /// Yields false and an empty path when the folder is missing, after showing a notification.
        /// Exceptions, for example from Path.Combine on a bad file name, also give false but show
        /// nothing.
        /// </summary>
        private static bool PrepareFilePath(string fileName, out string path)
        {
            bool result = false;
            path = "";
            try
            {
                if (Directory.Exists(SettingsManager.Instance.AlwaysSaveFolder))
                {
                    path = Path.Combine(SettingsManager.Instance.AlwaysSaveFolder, fileName);
                    result = true;
                }
                else
                {
                    NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FolderDoesntExist);
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

    }
}
