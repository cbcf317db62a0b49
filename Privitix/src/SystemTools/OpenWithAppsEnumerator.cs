/*
 * Defines ApplicationInfo, the record for one open-with program, and an entry point that passes an
 * extension such as ".png" straight to SystemOpenWithAppsEnumerator.
 */
using Microsoft.Win32;

namespace Garsatra.SystemTools
{
    public sealed class ApplicationInfo
    {
        public string friendlyName;
        public string pathToExecute;
        public string componentPath;
    }

    class OpenWithAppsEnumerator
    {
        public static ApplicationInfo[] GetApplications(string extensionWithDot)
        {
            return SystemOpenWithAppsEnumerator.GetApplicationsForExtension(extensionWithDot);
        }
    }
}
