/*
 * Lists programs registered under the machine-wide App Paths registry key whose default value
 * points to an existing .exe, and wraps each one as InstalledAppInfo with its path, icon and file
 * description. InstalledApps rebuilds the list from the registry on every read through the single
 * shared instance. LoadApps appends into the apps field, and an error anywhere leaves out the
 * affected entries rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using System.Diagnostics;

namespace Garsatra.SystemTools
{
    public class InstalledAppsEnumerator
    {
        public static readonly InstalledAppsEnumerator Instance = new InstalledAppsEnumerator();

        List<InstalledAppInfo> apps;

        InstalledAppsEnumerator()
        {

        }
        public List<InstalledAppInfo> InstalledApps 
        { 
            // Each read starts a fresh list, so a list already returned is not changed by later
            // reads; if the App Paths key itself cannot be read, the result is empty or partial.
            get {
                apps = new List<InstalledAppInfo>();
                try
                {
                    LoadApps();
                }
                catch
                { 
                }
                return apps;
            } 
        }
        private void LoadApps()
        {
            using (RegistryKey installedAppKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths"))
            {
                foreach (string name in installedAppKey.GetSubKeyNames())
                {
                    try
                    {
                        using (RegistryKey appKey = installedAppKey.OpenSubKey(name))
                        {
                            string path = appKey.GetValue(null).ToString();
                            if (path.Contains(".exe"))
                            {
                                // Strips surrounding quotes, so "C:\Tools\a.exe" becomes
                                // C:\Tools\a.exe; an unquoted path is kept as it is.
                                Regex validator = new Regex("\\\"(?<noquote>.+)\\\"");
                                Match match = validator.Match(path);
                                if (match.Success)
                                {
                                    path = match.Groups["noquote"].ToString();
                                }
                                if ((path != null) && File.Exists(path))
                                {
                                    apps.Add(new InstalledAppInfo(path));
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }


    }
    public class InstalledAppInfo
    {
        public string FriendlyName { get { return friendlyName; } }
        public string Path { get { return path; } }
        public ImageSource Image { get { return picture; } }

        string friendlyName;
        string path;
        ImageSource picture;

        /// <summary>
        /// Icon extraction or the version lookup can throw here; LoadApps catches that for each
        /// entry and skips the app.
        /// </summary>
        public InstalledAppInfo(string thePath)
        {
            path = thePath;
            picture = IconUtilities.ToImageSource(System.Drawing.Icon.ExtractAssociatedIcon(thePath));
            friendlyName = FileVersionInfo.GetVersionInfo(thePath).FileDescription;
        }
    }
}
