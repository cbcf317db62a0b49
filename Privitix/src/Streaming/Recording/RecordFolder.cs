using System;
using System.IO;
using Garsatra.AppSettings;

namespace Garsatra.Streaming.Recording
{
    /// <summary>
    /// The folder that recordings are written to: the VideoSavePath setting when it is set, else
    /// Garsatra\Video in the local application data.
    /// </summary>
    public class RecordFolder
    {
        /// <summary>
        /// Creates the folder when it is missing.
        /// </summary>
        public string GetRecordFolder()
        {
            string folder = SettingsManager.Instance.VideoSavePath;
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garsatra"), "Video");
            }
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
