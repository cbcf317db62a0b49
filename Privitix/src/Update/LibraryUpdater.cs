/*
 * Fetches the library package into the temp folder, verifies its hash and extracts it into a
 * version-named folder under the common application data folder. IsLibrariesReadyToUpdate sets the
 * shared package path that UpdateDll later reads, so it must run first. IsLibraryUpdated checks
 * whether that version folder already exists. Versions, URL and expected hash come from
 * UpdateManager.ActualPath.
 */
using Garsatra.BusinessLogic;
using Garsatra.Helpers;
using Garsatra.Logs;
using Garsatra.Server;
using System;
using System.IO;
using System.Reflection;

namespace Garsatra.Update
{
	internal class LibraryUpdater
	{
		private static readonly object LockUpdate = new object();

		private static string _librariesPath;

		/// <summary>
		/// True when the published library version is newer than this assembly's own version.
		/// </summary>
		internal static bool IsLibrariesToUpdate
		{
			get { return UpdateManager.ActualPath.DllVersion.Version > Assembly.GetExecutingAssembly().GetName().Version; }
		}

		/// <summary>
		/// Follows the same reuse-or-redownload flow as the installer check, but a package that
		/// passes the hash check is also unblocked before use. Exceptions are logged and give
		/// false.
		/// </summary>
		internal static bool IsLibrariesReadyToUpdate()
		{
			try
			{
				string librariesName = Path.GetFileName(UpdateManager.ActualPath.DllVersion.Url);

				lock (LockUpdate)
				{
					_librariesPath = Path.GetTempPath() + librariesName;
				}

				lock (LockUpdate)
				{
					if (File.Exists(_librariesPath) && IsLibrariesHashValid())
					{
						FileUnblocker.Unblock(_librariesPath);
						return File.Exists(_librariesPath);
					}

					if (File.Exists(_librariesPath))
						File.Delete(_librariesPath);

					using (var wc = new InternetClient())
					{
						wc.DownloadFile(UpdateManager.ActualPath.DllVersion.Url, _librariesPath);
					}

					if (!IsLibrariesHashValid())
					{
						if (File.Exists(_librariesPath))
							File.Delete(_librariesPath);
						Logger.Instance.WriteMessageToLog("LibraryUpdater.IsLibrariesReadyToUpdate", "Downloaded libraries hash does not match");
						return false;
					}
				}

				lock (LockUpdate)
				{
					FileUnblocker.Unblock(_librariesPath);
				}

				lock (LockUpdate)
				{
					return File.Exists(_librariesPath);
				}
			}
			catch (Exception e)
			{
				Logger.Instance.WriteExceptionToLog("LibraryUpdater.IsLibrariesReadyToUpdate", e);
				return false;
			}
		}

		private static bool IsLibrariesHashValid()
		{
			var expected = UpdateManager.ActualPath.DllHash?.Url;
			return !string.IsNullOrEmpty(expected)
				&& string.Equals(expected.Trim(), CryptoHelper.CalculateMD5(_librariesPath), StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsLibraryUpdated()
		{
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				AssemblyHelper.GetAppName,
				UpdateManager.ActualPath.DllVersion.Version.ToString());
			return new DirectoryInfo(path).Exists;
		}

		public static bool UpdateDll()
		{
			lock (LockUpdate)
			{
				try
				{
					string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
						AssemblyHelper.GetAppName,
						UpdateManager.ActualPath.DllVersion.Version.ToString());

					var newPath = new DirectoryInfo(path);

					if (newPath.Exists)
					{
						newPath.Delete(true);
					}

					ZipFileHelper.Extract(_librariesPath, path);

					return true;
				}
				catch (Exception e)
				{
					Logger.Instance.WriteExceptionToLog("LibraryUpdater.UpdateDll", e);
					return false;
				}
			}
		}
	}
}
