using System.IO;
using Ionic.Zip;

namespace Garsatra.Helpers
{
    public static class ZipFileHelper
    {
        /// <summary>
        /// Existing files are overwritten without prompting. The archive object is disposed
        /// once extraction completes.
        /// </summary>
        public static void Extract(string zipPath, string extractPath)
        {
            using (var zip = ZipFile.Read(zipPath))
            {
                Directory.CreateDirectory(extractPath);
                zip.ExtractAll(extractPath, ExtractExistingFileAction.OverwriteSilently);
            }
        }
    }
}
