using System;
using Garsatra.AppSettings;
using Garsatra.Language;
using Garsatra.Logs;
using Microsoft.Win32;

namespace Garsatra.SystemTools
{
    /// <summary>
    /// The Explorer menu item "Upload to ..." for files and folders, per user under
    /// HKCU\Software\Classes\{*,Directory}\shell\Garsatra. It names the chosen upload target and
    /// runs the program with /upload and the path; it is there only while CheckExplorerContextMenu
    /// is set and the target is configured.
    /// </summary>
    static class NewExplorerContextMenuManager
    {
        private const string ItemKey = "Garsatra";
        private static readonly string[] ClassKeys = { @"Software\Classes\*\shell\", @"Software\Classes\Directory\shell\" };

        public static void RefreshGarsatraItems(string pathToExe)
        {
            try
            {
                string text = ItemText();
                foreach (string classKey in ClassKeys)
                {
                    if (text == null || string.IsNullOrEmpty(pathToExe))
                    {
                        Registry.CurrentUser.DeleteSubKeyTree(classKey + ItemKey, false);
                        continue;
                    }
                    using (RegistryKey item = Registry.CurrentUser.CreateSubKey(classKey + ItemKey))
                    {
                        item.SetValue("", text);
                        item.SetValue("Icon", "\"" + pathToExe + "\"");
                        using (RegistryKey command = item.CreateSubKey("command"))
                            command.SetValue("", "\"" + pathToExe + "\" \"/upload\" \"%1\"");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("NewExplorerContextMenuManager.RefreshGarsatraItems", ex);
            }
        }

        /// <summary>
        /// Null when the item is off or the chosen target has no host or bucket.
        /// </summary>
        private static string ItemText()
        {
            var settings = SettingsManager.Instance;
            if (!settings.CheckExplorerContextMenu)
                return null;
            switch (settings.UploadMethodIndex)
            {
                case 1: return string.IsNullOrEmpty(settings.SFTP_host) ? null : LanguageManager.Instance.Text(Phrases.ExplorerContextMenu_UploadToSFTP);
                case 2: return string.IsNullOrEmpty(settings.FTP_host) ? null : LanguageManager.Instance.Text(Phrases.ExplorerContextMenu_UploadToFTP);
                case 3: return string.IsNullOrEmpty(settings.WebDAV_host) ? null : LanguageManager.Instance.Text(Phrases.ExplorerContextMenu_UploadToWebDAV);
                case 4: return string.IsNullOrEmpty(settings.S3_BucketName) ? null : LanguageManager.Instance.Text(Phrases.ExplorerContextMenu_UploadToS3);
                default: return LanguageManager.Instance.Text(Phrases.ExplorerContextMenu_UploadToGarsatra);
            }
        }
    }
}
