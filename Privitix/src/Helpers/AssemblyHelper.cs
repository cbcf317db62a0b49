using System;

namespace Garsatra.Helpers
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// The version of Garsatra.exe, as the launcher handed it over.
        /// </summary>
        public static Version GetExeVersion
        {
            get { return ApplicationManager.instance.EXEVersion; }
        }

        /// <summary>
        /// The name of the program's data folders, the one the launcher searches for libraries.
        /// </summary>
        public static string GetAppName
        {
            get { return "Garsatra"; }
        }
    }
}
