/*
 * Collects the programs Windows offers for opening files of one extension. Program ids come from
 * the per-user Explorer FileExts lists and from the extension's keys under HKEY_CLASSES_ROOT, and
 * are merged into one list without duplicates, in the order they are found. Each id is then
 * resolved to its shell open command, from which an executable command template, the path of the
 * .exe or .dll doing the work and that file's description are derived; an id that fails any step
 * is dropped. Every registry read sits behind a catching wrapper, so an error shrinks the result
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Garsatra.SystemTools
{
    static class SystemOpenWithAppsEnumerator
    {

        /// <summary>
        /// Example: five collected ids of which three resolve give an array of three, in collection
        /// order; no ids give an empty array.
        /// </summary>
        public static ApplicationInfo[] GetApplicationsForExtension(string extensionWithDot)
        {
            List<string> progIds = new List<string>();
            GetProgramsFromOpenWithList(extensionWithDot, ref progIds);
            GetDefaulPrograms(extensionWithDot, ref progIds);

            int i = 0;
            ApplicationInfo[] tmpInfos = new ApplicationInfo[progIds.Count];
            foreach (string progId in progIds)
            {
                ApplicationInfo info;
                if (getApplicationInfo(progId, out info))
                {
                    tmpInfos[i++] = info;
                }
            }
            ApplicationInfo[] resInfos = new ApplicationInfo[i];
            Array.Copy(tmpInfos, resInfos, i);
            return resInfos;
        }

        /// <summary>
        /// Runs both the per-user and the class-root lookups, and an exception in the first skips
        /// the second here; GetDefaulPrograms still runs the class-root lookup afterwards, and the
        /// duplicate checks keep repeated ids out.
        /// </summary>
        static void GetProgramsFromOpenWithList(string extensionWithDot, ref List<string> progIds)
        {
            try
            {
                TryGetProgramsFromOpenWithList(extensionWithDot, ref progIds);
                TryGetDefaultPrograms(extensionWithDot, ref progIds);
            }
            catch { }
        }

        private static void TryGetProgramsFromOpenWithList(string extensionWithDot, ref List<string> progIds)
        {
            // For ".txt" this opens
            // Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.txt under the current
            // user; a missing key ends the lookup with nothing added.
            string fileExtKey = string.Format(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\{0}", extensionWithDot);
            using (RegistryKey classesRoot = Registry.CurrentUser)
            {
                using (RegistryKey fileExtKeySubKey = classesRoot.OpenSubKey(fileExtKey))
                {
                    if (fileExtKeySubKey == null)
                    {
                        return;
                    }

                    using (RegistryKey openWithProgidsSubKey = fileExtKeySubKey.OpenSubKey(@"OpenWithProgids"))
                    {
                        if (openWithProgidsSubKey != null)
                        {
                            // OpenWithProgids stores the program ids as value names; the value
                            // data is not read.
                            foreach (string subKey in openWithProgidsSubKey.GetValueNames())
                            {
                                if (!progIds.Contains(subKey))
                                {
                                    progIds.Add(subKey);
                                }
                            }
                        }
                    }

                    using (RegistryKey openWithListSubKey = fileExtKeySubKey.OpenSubKey(@"OpenWithList"))
                    {
                        if (openWithListSubKey != null)
                        {
                            // Each character of MRUList names another value in this key: for "ba",
                            // the values b and then a are read, and their data are added. A
                            // missing MRUList or missing named value throws, which ends the lookup
                            // and keeps the ids found so far.
                            string MRUList = openWithListSubKey.GetValue(@"MRUList").ToString();

                            for (int i = 0; i < MRUList.Length; i++)
                            {
                                char openWithChar = MRUList[i];
                                string val = openWithListSubKey.GetValue(openWithChar.ToString()).ToString();

                                if (!progIds.Contains(val))
                                {
                                    progIds.Add(val);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void GetDefaulPrograms(string extensionWithDot, ref List<string> progIds)
        {
            try
            {
                TryGetDefaultPrograms(extensionWithDot, ref progIds);
            }
            catch { }
        }

        private static void TryGetDefaultPrograms(string extensionWithDot, ref List<string> progIds)
        {
            using (RegistryKey classesRoot = Registry.ClassesRoot)
            {
                // A missing extension key leaves extensionKey null, so the next call throws and
                // the wrapper adds nothing.
                using (RegistryKey extensionKey = classesRoot.OpenSubKey(extensionWithDot))
                {
                    using (RegistryKey openWithListSubKey = extensionKey.OpenSubKey("OpenWithList"))
                    {
                        if (openWithListSubKey != null)
                        {
                            // Under the class root, OpenWithList holds applications as subkey
                            // names, while OpenWithProgids below holds ids as value names.
                            foreach (string subKey in openWithListSubKey.GetSubKeyNames())
                            {
                                if (!progIds.Contains(subKey))
                                {
                                    progIds.Add(subKey);
                                }
                            }
                        }
                    }

                    using (RegistryKey openWithProgidsSubKey = extensionKey.OpenSubKey("OpenWithProgids"))
                    {
                        if (openWithProgidsSubKey != null)
                        {
                            foreach (string value in openWithProgidsSubKey.GetValueNames())
                            {
                                if (!progIds.Contains(value))
                                {
                                    progIds.Add(value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// info is always a new object, even on failure; callers use it only when true is returned.
        /// </summary>
        static bool getApplicationInfo(string progid, out ApplicationInfo info)
        {
            info = new ApplicationInfo();

            try
            {
                return TryFillApplicationInfo(progid, ref info);
            }
            catch
            {
                return false;
            }
        }
        private static bool TryFillApplicationInfo(string progid, ref ApplicationInfo info)
        {
            bool result = false;
            string commandFromRegistry;
            if (getCommand(progid, out commandFromRegistry))
            {
                // The order of the && chain matters: GetFriendlyName reads the componentPath set
                // by the step before it, and any false rejects the entry.
                result =
                    GetExecutablePath(commandFromRegistry, out info.pathToExecute) &&
                    GetComponentPath(commandFromRegistry, out info.componentPath) &&
                    GetFriendlyName(info.componentPath, out info.friendlyName);
            }

            return result;
        }

        /// <summary>
        /// Tries progid\shell\open\command first, then Applications\progid\shell\open\command; the
        /// default value of the key found is the command line.
        /// </summary>
        private static bool getCommand(string progid, out string pathToExecute)
        {
            bool result = false;
            pathToExecute = "";

            using (RegistryKey classesRoot = Registry.ClassesRoot)
            {
                RegistryKey shellOpen = null;
                shellOpen = classesRoot.OpenSubKey(string.Format(@"{0}\shell\open\command", progid));
                if (shellOpen == null)
                {
                    shellOpen = classesRoot.OpenSubKey(string.Format(@"Applications\{0}\shell\open\command", progid));
                }

                if (shellOpen != null)
                {
                    // A command key without a default value makes ToString throw;
                    // getApplicationInfo catches that and drops the id.
                    pathToExecute = shellOpen.GetValue(null).ToString();
                    result = true;

                    shellOpen.Close();
                }
            }

            return result;
        }
        private static bool GetExecutablePath(string commandFromRegistry, out string pathToExecute)
        {
            bool result = false;
            pathToExecute = "";

            try
            {
                // Example: "C:\App\v.exe" "%1" becomes "C:\App\v.exe" "{0}", with a
                // composite-format placeholder where the shell's file argument was.
                pathToExecute = commandFromRegistry.Replace("%1", "{0}").Trim();
                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        private static bool GetComponentPath(string commandFromRegistry, out string componentPath)
        {
            bool result = false;
            componentPath = "";

            try
            {
                componentPath = TryExtractComponentPath(commandFromRegistry);
                // Fails when no .exe or .dll path is found in the command.
                result = componentPath != null && componentPath != "";
            }
            catch
            {
                result = false;
            }

            return result;
        }

        private static string TryExtractComponentPath(string commandFromRegistry)
        {
            string componentPath = null;

            // Matches either a quoted drive path ending in .exe or .dll, which may contain spaces,
            // or an unquoted one without spaces; the extension is matched case-insensitively.
            Regex validator = new Regex("\\\"[a-zA-Z]\\:.+(\\.(?i:dll)|\\.(?i:exe))\\\"|[a-zA-Z]\\:[^\\s]+(\\.(?i:dll)|\\.(?i:exe))");
            Match match = validator.Match(commandFromRegistry);
            // Skips rundll hosts so the file they host is taken: in
            // C:\Windows\system32\rundll32.exe "C:\x\y.dll",Run the first match contains rundll,
            // and the next one, "C:\x\y.dll", becomes C:\x\y.dll after quote removal.
            while (match.Success && match.Value.ToString().ToLower().Contains("rundll"))
            {
                match = match.NextMatch();
            }

            if (match.Success)
            {
                componentPath = match.Value.ToString().Trim();
                componentPath = RemoveQuotationMarks(componentPath);
            }

            return componentPath;
        }

        private static string RemoveQuotationMarks(string lineWhereCanBeQuotes)
        {
            string newLine = lineWhereCanBeQuotes;

            // The match is greedy, so text from the first quote to the last one is kept: "C:\a
            // b\c.exe" becomes C:\a b\c.exe. Text without a pair of quotes is returned unchanged.
            Regex regex = new Regex("\\\"(?<notquoted>.*)\\\"");
            Match match = regex.Match(lineWhereCanBeQuotes);
            if (match.Success)
            {
                newLine = match.Groups["notquoted"].Value.ToString();
            }

            return newLine;
        }

        private static bool GetFriendlyName(string componentPath, out string friendlyName)
        {
            bool result = true;

            // The file name is only a starting value; it is replaced when the version lookup
            // succeeds, and a failed lookup rejects the whole entry anyway.
            friendlyName = Path.GetFileName(componentPath);
            try
            {
                friendlyName = TryGetFriendlyName(componentPath);
            }
            catch
            {
                result = false;
            }

            return result;
        }

        private static string TryGetFriendlyName(string componentPath)
        {
            return FileVersionInfo.GetVersionInfo(componentPath).FileDescription;
        }
    }
}
