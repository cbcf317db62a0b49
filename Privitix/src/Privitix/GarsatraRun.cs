using System;
using System.Collections.Generic;
using Garsatra;
using Garsatra.AppDataExchange;
using Garsatra.Logs;

namespace Privitix
{
    /// <summary>
    /// The library's entry point, which the launcher finds by name and binds by reflection: it
    /// creates this class, binds NeedShutdown and calls Run once on its UI thread.
    /// </summary>
    public class GarsatraRun
    {
        /// <summary>
        /// The switches that carry a link, and what each hands to the running copy.
        /// </summary>
        private static readonly Dictionary<string, ExchangeKind> LinkSwitches = new Dictionary<string, ExchangeKind>
        {
            { "resnap", ExchangeKind.Resnap },
            { "msnapscheme", ExchangeKind.PrivitixScheme },
            { "frombrowser", ExchangeKind.FromBrowser },
            { "upload", ExchangeKind.Upload }
        };

        /// <summary>
        /// Raised when the program must end (exit, restart, or a start handed to the running copy);
        /// the launcher then shuts down.
        /// </summary>
        public event EventHandler NeedShutdown;

        public GarsatraRun()
        {
            ApplicationManager.instance.NeedShutdown += (sender, e) => NeedShutdown?.Invoke(this, e);
        }

        /// <summary>
        /// Hands the start to a copy that is already running, or else opens the main window (which
        /// starts everything else) and acts on the link itself through the same route. It throws
        /// nothing: the launcher would lose the exception.
        /// </summary>
        public void Run(string exePath, Dictionary<string, string> args, int dllVersion, int latestDllVersionFound, Version exeVersion)
        {
            try
            {
                ApplicationManager manager = ApplicationManager.instance;
                manager.pathToExe = exePath;
                manager.useHttp10 = args.ContainsKey("http10");
                manager.EXEVersion = exeVersion;
                manager.DLLVersion = dllVersion;

                ExchangeKind kind = ExchangeKind.Here;
                string link = null;
                foreach (var entry in LinkSwitches)
                {
                    if (args.TryGetValue(entry.Key, out link))
                    {
                        kind = entry.Value;
                        break;
                    }
                }

                if (MessageClient.HandOff(kind, link))
                {
                    manager.shutdown();
                    return;
                }

                OpenMainWindow();
                if (link != null && !MessageClient.HandOff(kind, link))
                    Logger.Instance.WriteMessageToLog("GarsatraRun.Run", "The main window did not take the link " + link);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("GarsatraRun.Run", ex);
            }
        }

        /// <summary>
        /// Creates the hidden main window, which starts everything else. A method of its own, so
        /// that Run compiles and runs where the window's WPF assemblies are missing.
        /// </summary>
        private static void OpenMainWindow()
        {
            new MainWindow();
        }
    }
}
