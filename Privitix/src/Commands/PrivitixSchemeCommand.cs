/*
 * Turns a URL read by file number into an action. After an optional "privitix:" prefix, the first
 * path segment picks the action and the rest is its parameter text. "resnap" downloads a picture
 * from the decoded link and opens it in the editor on the calling thread. "download" saves a file
 * on a thread-pool thread and offers to show it in Explorer. Both catch every exception, log it
 * and show a failure notice.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Ionic.Zip;
using Garsatra.AppDataExchange;
using Garsatra.Files;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.Server;
using Garsatra.Transport;

namespace Garsatra.Commands
{
	/// <summary>
	/// Actions fired on URL notification 
	/// </summary>
	public class PrivitixSchemeCommand : MainCommand
	{
		private String url;
		private string action;
		private string parameters;

		public PrivitixSchemeCommand(int fileNumber)
		{
			url = Garsatra.AppDataExchange.PrivitixResponseManager.ReadPrivitixResponse(fileNumber);
		}

		protected override void ImplementCommand()
		{
			if (url.StartsWith("privitix:"))
			{
				url = url.Substring("privitix:".Length);
			}

			Regex urlRegex = new Regex("^/*(?<action>[^/]*)/(?<parameter>.*)$");
			Match m = urlRegex.Match(url);

			if (m.Success)
			{
				try
				{
					action = m.Groups["action"].Value.ToString();
				}
				catch { }

				try
				{
					parameters = m.Groups["parameter"].Value.ToString();
				}
				catch { }

				DoWork();
			}
		}

		private void DoWork()
		{
			if (string.IsNullOrEmpty(action)) return;
			switch (action)
			{
				case "resnap":
					{
						Resnap();
						break;
					}
				case "download":
					{
						// Download reads and rewrites the parameters field from the worker thread.
						ThreadPool.QueueUserWorkItem(Download);
						break;
					}
				default:
					{
						break;
					}
			}
		}

		private void Resnap()
		{
			try
			{
				parameters = parameters.Replace("http//", "http://");
				PictureDownloader downloader = new PictureDownloader(UrlCoder.Decode(parameters));
				EditorOpenCommand command = new EditorOpenCommand(downloader.LoadPicture(), new FileTitle("From browser", DateTime.UtcNow), new Native.AreaAdvising());
				command.Execute();
			}
			catch (Exception exception)
			{
                Logger.Instance.WriteExceptionToLog("PrivitixSchemeCommand.Resnap", exception);
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailResnap);
			}
		}

		private void Download(object state)
		{
			try
			{
				// A link with an empty name segment gets a random name without dots put in front,
				// so such downloads get distinct names instead of the "File" fallback.
				if (parameters.StartsWith("/"))
				{
					parameters = Path.GetRandomFileName().Replace(".", String.Empty) + parameters;
				}

				Regex urlRegex = new Regex("^(?<name>[^/]*)/(?<link>.*)$");
				Match m = urlRegex.Match(parameters);

				if (m.Success)
				{
					var name = m.Groups["name"].Value.ToString();
					var link = m.Groups["link"].Value.ToString();

					// Decoding can produce path separators, so only the last path component is
					// kept. "." and ".." are then cleared, and an empty name falls back to "File".
					name = Path.GetFileName(UrlCoder.Decode(name));
					if (name == "." || name == "..") name = String.Empty;

					var fileUrl = UrlCoder.Decode(link).Replace( "http//", "http://" );

					if (string.IsNullOrEmpty(name)) name = "File";
					FileDownloader downloader = new FileDownloader(fileUrl, name);
					string readyPath;
					downloader.LoadFile(out readyPath);
					NotificationManager.Instance.ShowSimpleText(
							LanguageManager.Instance.Notify_SuccededDownloadFile, 2,
							t => Process.Start("explorer.exe", string.Format("/Select, \"{0}\"", readyPath)));

				}
			}
			catch (Exception exception)
			{
                Logger.Instance.WriteExceptionToLog("PrivitixSchemeCommand.Download", exception);
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailDownloadFile);
			}
		}
	}
}
