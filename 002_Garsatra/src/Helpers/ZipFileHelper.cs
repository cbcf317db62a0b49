using System.IO;
using Ionic.Zip;

namespace Garsatra.Helpers
{
    public static class ZipFileHelper
    {
        /// <summary>
        /// Existing files are overwritten without prompting. The archive object is never disposed
        /// here.
        /// </summary>
        public static void Extract(string zipPath, string extractPath)
        {
            var zip = ZipFile.Read(zipPath);

            Directory.CreateDirectory(extractPath);
            zip.ExtractAll(extractPath, ExtractExistingFileAction.OverwriteSilently);
        }
    }
}
