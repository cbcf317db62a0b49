/*
 * Asks the server for a code using the decrypted stored token and, if one comes back, opens the
 * site's token-login page with the URL-encoded code in the default browser. CommandFinished fires
 * at once, before the worker runs, and nothing opens when the user is logged out.
 */
using System.Diagnostics;

using Garsatra.Transport.StandardRequests;
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Transport;
using System.Threading;
namespace Garsatra.Commands
{
	public class LoginWithTokenOnSiteCommand : MainCommand
	{
		protected override void ImplementCommand()
		{
			if (SettingsManager.Instance.IsLoggedIn == true)
			{
				ThreadPool.QueueUserWorkItem(Login);
			}

			RaiseCommandFinished();
		}

		private void Login(object state)
		{
			try
			{
				string code = GetCode();
				if (!string.IsNullOrEmpty(code))
				{
					var psi = new ProcessStartInfo(string.Format("{0}/functions/auth/msToken.php?code={1}", "https://screenshots.example", UrlCoder.Encode(code)));
					var p = new Process();
					p.StartInfo = psi;
					p.Start();
				}
			}
			catch (System.Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("LoginWithTokenOnSiteCommand.Login", ex);
			}
		}

		private string GetCode()
		{
			string code = string.Empty;

			GenerateCodeRequest req = new GenerateCodeRequest();
			var result = req.Send(DataProtector.Decrypt(SettingsManager.Instance.Token));


			if (result.IsSucceded == true)
			{
				code = result.GetItem<string>("code");
			}
			else
			{
				// On failure the error is logged and an empty code is returned, so no page opens.
				Logger.Instance.WriteMessageToLog("LoginWithTokenOnSiteCommand.GetCode", "Can't get code: " + result.ErrorDescription);
			}

			return code;
		}
	}
}
