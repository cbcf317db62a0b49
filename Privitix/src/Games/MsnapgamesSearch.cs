/*
 * Looks for the msnapgames executable and icon in the folder of the running assembly first, then
 * under a Garsatra subfolder of common, roaming and local application data. For the executable,
 * every location is scanned for folders named "mgames" followed by digits, and the highest number
 * whose folder holds msnapgames.exe wins. For the icon, the first folder that holds msnapgames.ico
 * wins. Errors are logged and turn into an empty string rather than being thrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Garsatra.Logs;

namespace Garsatra.Games
{
    internal class MsnapgamesSearch
    {
        private const string GarsatraFolder = "Garsatra";

        /// <summary>
        /// Built once, at type initialization, from the current user's special folders.
        /// </summary>
        private static readonly System.Collections.Generic.List<string> extraFolders = new System.Collections.Generic.List<string>
        {
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                GarsatraFolder),                
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                GarsatraFolder),                
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                GarsatraFolder)
        }; 

        /// <summary>
        /// Returns the full path of msnapgames.exe inside the highest-numbered "mgamesN" folder
        /// found beside this assembly or under the Garsatra folders in common, roaming and local
        /// application data. Returns an empty string when nothing matches or a search throws.
        /// </summary>
        public string FindLatestPrivitixGames()
        {
            var path = string.Empty;
            int foundIndex = 0;
            try
            {
                var host = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // foundIndex carries across folders, so a later folder replaces the path only with
                // a strictly higher number. With mgames3 beside the assembly and mgames5 in
                // roaming data, the roaming one is returned. On a tie the earlier folder is kept.
                foundIndex = FindInFolder(host, ref path, foundIndex);
                foreach (string extraFolder in extraFolders)
                {
                    foundIndex = FindInFolder(extraFolder, ref path, foundIndex);
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes discards even a path found earlier.
                path = string.Empty;
                Logger.Instance.WriteExceptionToLog("FindLatestPrivitixGames", ex);
            }            
            return path;
        }

        public string FindIco()
        {
            string icoPath = string.Empty;
            try
            {
                var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                icoPath = FindIcoInFolder(folder);

                // The extra folders are searched only when the assembly folder has no icon, and
                // the search stops at the first hit.
                if (string.IsNullOrEmpty(icoPath))
                {
                    foreach (var extraFolder in extraFolders)
                    {
                        var path = FindIcoInFolder(extraFolder);
                        if (!string.IsNullOrEmpty(path))
                        {
                            icoPath = path;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("PrivitixGamesSearch.FindIco", ex);
            }
            return icoPath;
        }

        private string FindIcoInFolder(string folderPath)
        {
            var ico = string.Empty;
            try
            {
                // A folder that does not exist throws. The exception is logged here and gives an
                // empty string, so the caller goes on to the next folder.
                var files = Directory.GetFiles(folderPath, "msnapgames.ico");
                if (files.Length > 0)
                {
                    ico = files[0];
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("PrivitixGamesSearch.FindIcoInFolder", ex);
            }
            return ico;
        }
        
        private int FindInFolder(string folderPath, ref string pathToExeFound, int latestIndexFound = 0)
        {
            int newIndex = 0;
            try
            {
                // The wildcard also matches names like "mgames_old", so the regex below keeps only
                // "mgames" followed by digits, ignoring case differences only as far as the file
                // system does.
                var dirs = Directory.GetDirectories(folderPath, "mgames*");
                foreach (var dir in dirs)
                {
                    try
                    {
                        var path = Path.Combine(dir, "msnapgames.exe");
                        if (File.Exists(path))
                        {
                            // Example: "mgames12" gives index 12. A digit run too long for int
                            // makes int.Parse throw, and the inner catch logs that folder and
                            // skips it.
                            var re = new Regex("^mgames(?<index>\\d+)$");
                            var folderName = Path.GetFileName(dir);
                            var match = re.Match(folderName);
                            if (match.Success)
                            {
                                var num = int.Parse(match.Groups["index"].Value);
                                // Updating latestIndexFound inside the loop makes later folders in
                                // the same directory compete against the best match found so far.
                                if (num > latestIndexFound)
                                {
                                    newIndex = num;
                                    latestIndexFound = num;
                                    pathToExeFound = path;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.WriteExceptionToLog("FindInFolder[iteration]", ex);
                    }
                }
            }
            catch (Exception ex)
            {                
                Logger.Instance.WriteExceptionToLog("FindInFolder", ex);
            }
            // Returns the highest index known so far, either one found here or the one passed in,
            // so chained calls keep the running maximum.
            return newIndex > latestIndexFound ? newIndex : latestIndexFound;
        }
    }
}
