/*
 * Manages the current user's Run registry value, which starts the program at Windows logon with
 * the "/osrun" switch. FormatApplicationLine builds the command from ApplicationManager.instance.
 * FixAppStartup and WriteAppToStartup write that command, and RemoveAppFromStartup deletes it.
 * Failures are logged and turned into false or no change rather than thrown. InstallerUsed reads a
 * separate value under the program's own Software key.
 */
using System;
using Microsoft.Win32;
using Garsatra.Logs;

namespace Garsatra.SystemTools
{
    public class RunOnWindowsStartup
    {
        const string SystemRunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        const string AppRunName = "Garsatra";
        public const string OsRunParameter = "osrun";

        /// <summary>
        /// Writes the value when it is missing or differs from the current command line, so a moved
        /// executable or a changed http10 setting is picked up; a value that already matches is
        /// left untouched.
        /// </summary>
        public static void FixAppStartup()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SystemRunKey, true))
                {
                    string appStart = (string)key.GetValue(AppRunName);
                    if (appStart != null)
                    {
                        string appStartNeed = FormatApplicationLine();
                        if (appStart != appStartNeed)
                        {
                            key.SetValue(AppRunName, appStartNeed);
                        }
                    }
                    else
                    {
                        key.SetValue(AppRunName, FormatApplicationLine());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("RunOnWindowsStartup.FixAppStartup", ex);
            }
        }

        /// <summary>
        /// Checks only that the value exists, not that its command matches.
        /// </summary>
        public static bool IsAppAlreadyInStartupSection()
        {
            bool res = false;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SystemRunKey, false))
                {
                    res = key.GetValue(AppRunName) != null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("RunOnWindowsStartup.IsAppAlreadyInStartupSection", ex);
            }
            return res;
        }
        public static bool WriteAppToStartup()
        {
            bool result = true;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SystemRunKey, true))
                {
                    key.SetValue(AppRunName, FormatApplicationLine());
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("RunOnWindowsStartup.WriteAppToStartup", ex);
                result = false;
            }
            return result;
        }
        public static bool RemoveAppFromStartup()
        {
            bool result = true;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SystemRunKey, true))
                {
                    // Checked first because DeleteValue throws when the value is absent, which
                    // would report failure for an entry that is already gone.
                    if (key.GetValue(AppRunName) != null)
                    {
                        key.DeleteValue(AppRunName);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("RunOnWindowsStartup.RemoveAppFromStartup", ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Example: pathToExe C:\App\p.exe with useHttp10 set gives "C:\App\p.exe" "/osrun"
        /// "/http10"; without it the line ends after "/osrun".
        /// </summary>
        static string FormatApplicationLine()
        {
            return string.Format("\"{0}\" \"/{1}\"{2}", 
                ApplicationManager.instance.pathToExe,
                OsRunParameter, 
                (ApplicationManager.instance.useHttp10 ? " \"/http10\"" : ""));
        }

        public static bool InstallerUsed()
        {
            bool found = false;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Garsatra\Garsatra"))
                {
                    // A missing key leaves key null, so the dereference throws and the catch
                    // reports false.
                    found = key.GetValue("installblock") != null;
                }
            }
            catch { found = false; }
            return found;
        }
    }
}
