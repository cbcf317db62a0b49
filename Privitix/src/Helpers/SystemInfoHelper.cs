/*
 * Reports the installed .NET Framework version, 4.5 or later. It reads the Release value of the v4
 * Full setup key in the 32-bit view of HKLM and maps that number to a Version. A missing key, a
 * missing value or a release below the lowest threshold all throw instead of returning.
 */
using System;
using Microsoft.Win32;

namespace Garsatra.Helpers
{
    public static class SystemInfoHelper
    {
        public static Version GetNetFrameworkVersion()
        {
            using(RegistryKey key = GetNetFrameworkRegistryFullSubkey()){
                if (key != null)
                {
                    object releaseKey = key.GetValue("Release");                    
                    if (releaseKey != null)
                    {
                        return CheckFor45PlusVersion((int)releaseKey);
                    }
                }
                throw new Exception(".NET Framework Version 4.5 or later is not detected.");
            }
        }
        private static RegistryKey GetNetFrameworkRegistryFullSubkey()
        {
            RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            return hklm.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\");
        }

        private static Version CheckFor45PlusVersion(int releaseKey)
        {
            // Thresholds are checked from highest to lowest, so the first match is the newest
            // version the release reaches. For example, 394300 is below 394802 but at least
            // 394254, giving 4.6.1, and any value at or above 461308 reports 4.7.1.
            if (releaseKey >= 461308)
                return new Version("4.7.1");
            if (releaseKey >= 460798)
                return new Version("4.7");
            if (releaseKey >= 394802)
                return new Version("4.6.2");
            if (releaseKey >= 394254)
                return new Version("4.6.1");
            if (releaseKey >= 393295)
                return new Version("4.6");
            if (releaseKey >= 379893)
                return new Version("4.5.2");
            if (releaseKey >= 378675)
                return new Version("4.5.1");
            if (releaseKey >= 378389)
                return new Version("4.5");

            throw new ArgumentException("releaseKey");
        }
    }
}
