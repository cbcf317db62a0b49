using System;
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.SystemTools;

namespace Garsatra.Commands
{
    /// <summary>
    /// Fixes the app's startup entry if setting is enabled or removes it if it's disabled.
    /// </summary>
    public class CheckStartupInRegistryCommand : MainCommand
    {
        /// <summary>
        /// Runs the startup fix or removal, whichever the setting asks for, so the entry always
        /// follows the setting.
        /// </summary>
        protected override void ImplementCommand()
        {
            try
            {
                if(SettingsManager.Instance.LaunchAtStartUp)
                {
                    RunOnWindowsStartup.FixAppStartup();
                }
                else
                {
                    RunOnWindowsStartup.RemoveAppFromStartup();
                }
            }
            catch(Exception exc)
            {
                // Registry errors are logged and swallowed so the finished event below still
                // fires.
                Logger.Instance.WriteExceptionToLog("CheckStartupInRegistryCommand.ImplementCommand", exc);
            }

            RaiseCommandFinished();
        }
    }
}
