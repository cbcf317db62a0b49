/*
 * Downloads, verifies and launches the application's installer package, using the version, URL and
 * expected hash in UpdateManager.ActualPath. IsExeReadyToUpdate stores the installer's temp-folder
 * path in shared state and must succeed before UpdateExe runs. UpdateExe then starts the installer
 * through msiexec and shuts the application down.
 */
using Garsatra.Commands;
using Garsatra.Helpers;
using Garsatra.Logs;
using Garsatra.Server;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace Garsatra.Update
{
	public static class ExeUpdater
	{
		private static readonly object LockUpdate = new object();

		private static string _installerPath;

		internal static bool IsExeToUpdate
		{
			get { return AssemblyHelper.GetExeVersion < UpdateManager.ActualPath.ExeVersion?.Version; }
		}

		/// <summary>
		/// A file already in the temp folder is reused when its hash matches. Otherwise it is
		/// deleted and downloaded again, and a download whose hash does not match is removed and
		/// reported as false. Any exception is logged and also gives false.
		/// </summary>
		internal static bool IsExeReadyToUpdate()
		{
			try
			{
				string installerName = Path.GetFileName(UpdateManager.ActualPath.ExeVersion.Url);

				lock (LockUpdate)
				{
					_installerPath = Path.GetTempPath() + installerName;
				}

				lock (LockUpdate)
				{
					if (File.Exists(_installerPath) && IsInstallerHashValid())
						return File.Exists(_installerPath);

					if (File.Exists(_installerPath))
						File.Delete(_installerPath);

					using (var wc = new InternetClient())
					{
						wc.DownloadFile(UpdateManager.ActualPath.ExeVersion.Url, _installerPath);
					}

					if (!IsInstallerHashValid())
					{
						if (File.Exists(_installerPath))
							File.Delete(_installerPath);
						Logger.Instance.WriteMessageToLog("EXEUpdater.IsExeReadyToUpdate", "Downloaded installer hash does not match");
						return false;
					}
				}
				
				lock (LockUpdate)
				{
					return File.Exists(_installerPath);
				}
			}
			catch (Exception e)
			{
				Logger.Instance.WriteExceptionToLog("EXEUpdater.IsExeReadyToUpdate", e);
				return false;
			}
		}

		/// <summary>
		/// False when no expected hash is published. Otherwise the trimmed expected value is
		/// compared case-insensitively with the file's digest, so " ab12 " matches "AB12".
		/// </summary>
		private static bool IsInstallerHashValid()
		{
			var expected = UpdateManager.ActualPath.ExeHash?.Url;
			return !string.IsNullOrEmpty(expected)
				&& string.Equals(expected.Trim(), CryptoHelper.CalculateMD5(_installerPath), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Runs on the main thread and asks for elevation through the runas verb. Only after the
		/// installer starts is AllowQuoteForUpdate cleared, so the next update asks the user again;
		/// then the app shuts down.
		/// </summary>
		public static void UpdateExe()
		{
			lock (LockUpdate)
			{
				MainCommand.ExecuteInMainThread(() =>
				{
					try
					{
						Process.Start(new ProcessStartInfo("msiexec.exe")
						{
							UseShellExecute = true,
							Arguments = "/i \"" + _installerPath + "\"",
							Verb = "runas"
						});
						Properties.Settings.Default.AllowQuoteForUpdate = false;
						Properties.Settings.Default.Save();
						ApplicationManager.instance.shutdown();

					}
					catch (Win32Exception) //Admin run was canceled
					{
						Logger.Instance.WriteMessageToLog("EXEUpdater.UpdateExe", "RunAs admin was canceled");
					}
					catch (Exception e)
					{
						Logger.Instance.WriteExceptionToLog("EXEUpdater.UpdateExe", e);
					}
				});
			}
		}
	}
}
