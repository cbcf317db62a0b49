using System;
using System.IO;
using Garsatra.Logs;

namespace Garsatra.AppDataExchange
{
    /// <summary>
    /// Keeps the running copy's main window handle in the exchange folder, where a second start
    /// finds the window to hand its link to. 0 means no window.
    /// </summary>
    public static class MainWindowManager
    {
        private static string HandleFile
        {
            get { return Path.Combine(ResponseManager.Folder, "window"); }
        }

        public static void SaveMainWindwHandle(int handle)
        {
            try
            {
                Directory.CreateDirectory(ResponseManager.Folder);
                File.WriteAllText(HandleFile, handle.ToString());
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("MainWindowManager.SaveMainWindwHandle", ex);
            }
        }

        public static IntPtr ReadMainWindowHandle()
        {
            int handle;
            if (File.Exists(HandleFile) && int.TryParse(File.ReadAllText(HandleFile), out handle))
                return new IntPtr(handle);
            return IntPtr.Zero;
        }
    }
}
