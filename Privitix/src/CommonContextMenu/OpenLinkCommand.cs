using System;
using System.Diagnostics;
using Garsatra.AppSettings;
using Garsatra.Commands;

namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Opens a link from the latest uploads in the browser. The storage entry carries no address
	/// ("LinkLink"): it opens the account's storage, signed in when logged in.
	/// </summary>
	public class OpenLinkCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			Uri link;
			if (Uri.TryCreate(parameter as string, UriKind.Absolute, out link))
				Process.Start(link.AbsoluteUri);
			else if (SettingsManager.Instance.IsLoggedIn)
				new LoginWithTokenOnSiteCommand().Execute();
			else
				new CallMyScreenshotsCommand().Execute();
		}
	}
}
