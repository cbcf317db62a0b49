/*
 * Opens the login window, then raises a plain finish event that carries no login result.
 */
using Garsatra.Logs;
using Garsatra.Transport.StandardRequests;
using Garsatra.AppSettings;

namespace Garsatra.Commands
{
	public class LoginCommand:MainCommand
	{
		protected override void ImplementCommand()
		{
			WindowsManager.ShowLoginWindow();
			RaiseCommandFinished();
		}
	}
}
