/*
 * Checks for application updates, either once on demand on a thread-pool thread or hourly on a
 * timer, and reports the result through UpdatesCheckFinished. A check downloads the update XML,
 * picks the entry that fits this OS and the installed .NET Framework, and stores it in
 * ActualAssembly and ActualPath for ExeUpdater and LibraryUpdater to read. An installer update
 * takes precedence over a library update, and the installer is prepared only once the user has
 * agreed. Checks are serialized by a lock, and the event fires on the checking thread.
 */
using Garsatra.Helpers;
using Garsatra.Logs;
using Garsatra.Properties;
using Garsatra.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Garsatra.Update
{
	internal class UpdateManager
	{
		private static string UpdateAddress { get { return Settings.Default.UpdateAddress; } }

		private static int _checkIntervalInMilliseconds = 3600000; // one hour
		private static readonly object Locker = new object();

		internal static ActualAssemblyInfo ActualAssembly;

		public static VersionName ActualPath;

		private static Timer _libraryUpdateTimer;

		public static event EventHandler<UpdateEventArgs> UpdatesCheckFinished;

		private static void RaiseUpdatesCheckFinished(bool isAbleCheck, bool isExeReadyToUpdate,
			bool isLibReadyToUpdate)
		{
			UpdatesCheckFinished?.Invoke(null, new UpdateEventArgs(isAbleCheck, isExeReadyToUpdate, isLibReadyToUpdate));
		}

		public static void BeginCheckUpdates()
		{
			ThreadPool.QueueUserWorkItem(state => { CheckUpdates(); });
		}

		/// <summary>
		/// The event is raised on every run, with isAbleCheck false when the list could not be
		/// downloaded or processed.
		/// </summary>
		private static void CheckUpdates()
		{
			lock (Locker)
			{
				bool isAbleCheck = false;
				bool isExeReadyToUpdate = false;
				bool isLibraryReadyToUpdate = false;

				string updateWithQuotesAndNoQuotesProperties = GetActualAssemblyInfoList();
				if (updateWithQuotesAndNoQuotesProperties != null)
				{
					try
					{
						bool isWindows8OrHigh = Environment.OSVersion.Version >=
												new Version("6.2"); // Version of Windows 8

						// Sorting by required .NET version, highest first, lets FirstOrDefault
						// pick the newest entry the installed framework supports. With entries
						// needing 4.8, 4.7.2 and 4.6 and 4.7.2 installed, the 4.7.2 entry wins; if
						// none qualifies, the result is null.
						var assembliesOrderedByNetVersion = (isWindows8OrHigh
							? Helpers.SerializationHelper.XmlToObject<List<ActualAssemblyInfo>>(updateWithQuotesAndNoQuotesProperties)
								.OrderByDescending(r => r.OSVersion.Version1.NetVersion.Version)
							: Helpers.SerializationHelper.XmlToObject<List<ActualAssemblyInfo>>(updateWithQuotesAndNoQuotesProperties)
								.OrderByDescending(r => r.OSVersion.Version2.NetVersion.Version));

						var sysNetVersion = SystemInfoHelper.GetNetFrameworkVersion();

						ActualAssembly = (isWindows8OrHigh
							? assembliesOrderedByNetVersion
								.FirstOrDefault(r => r.OSVersion.Version1.NetVersion.Version <= sysNetVersion)
							: assembliesOrderedByNetVersion
								.FirstOrDefault(r => r.OSVersion.Version2.NetVersion.Version <= sysNetVersion));

						// ActualPath is reassigned only when a match exists.
						if (ActualAssembly != null)
							ActualPath = isWindows8OrHigh ? ActualAssembly.OSVersion.Version1 : ActualAssembly.OSVersion.Version2;

						// The chosen branch also names a minimum OS version; below it, neither
						// update is prepared.
						if (Environment.OSVersion.Version >= ActualPath.Version)
                        {

							if (ExeUpdater.IsExeToUpdate)
                            {
								// Until the user has accepted an update, UpdateQuoteManager is
								// asked first. Acceptance is saved, so later checks go straight to
								// the download.
								if (!Settings.Default.AllowQuoteForUpdate)
                                {
									if (UpdateQuoteManager.UpdateQuote(ActualPath.ExeVersion?.Version.ToString()))
                                    {
										Settings.Default.AllowQuoteForUpdate = true;
										Settings.Default.Save();

										isExeReadyToUpdate = ExeUpdater.IsExeReadyToUpdate();
                                    }
                                }
                                else
                                {
									isExeReadyToUpdate = ExeUpdater.IsExeReadyToUpdate();
                                }
                            }
                            else
                            {
								// Libraries are considered only when no installer update is
								// pending.
								if (LibraryUpdater.IsLibrariesToUpdate)
									isLibraryReadyToUpdate = LibraryUpdater.IsLibrariesReadyToUpdate();
							}
						}
						isAbleCheck = true;

						Logger.Instance.WriteMessageToLog("UpdateManager.CheckUpdates",
							$"Checking for updates. EXE: {isExeReadyToUpdate}, DLL: {isLibraryReadyToUpdate}");
					}
					catch (Exception e)
					{
						Logger.Instance.WriteExceptionToLog("UpdateManager.CheckUpdates", e);
						isAbleCheck = false;
					}
				}

				RaiseUpdatesCheckFinished(isAbleCheck, isExeReadyToUpdate, isLibraryReadyToUpdate);
			}
		}

		public static void StartSilentUpdate()
		{
			// The first run comes one interval after the start, then every hour after that.
			_libraryUpdateTimer = new Timer(state => { CheckUpdates(); },
			null, _checkIntervalInMilliseconds, _checkIntervalInMilliseconds);
		}

		public static void StopSilentUpdate()
		{
			_libraryUpdateTimer?.Dispose();
		}

		/// <summary>
		/// Returns the raw UTF-8 text, or null when no address is configured or the download fails;
		/// the error is logged in both cases.
		/// </summary>
		private static string GetActualAssemblyInfoList()
		{
			using (var wc = new InternetClient())
			{
				try
				{
					if (string.IsNullOrEmpty(UpdateAddress))
						throw new ArgumentNullException("UPDATE_ADDRESS",
							UpdateAddress + " is not provided");

					var updateXml = wc.DownloadData(UpdateAddress);

					return Encoding.UTF8.GetString(updateXml, 0, updateXml.Length);
				}
				catch (Exception e)
				{
					Logger.Instance.WriteExceptionToLog("UpdateManager.GetActualAssemblyInfoList", e);
					return null;
				}
			}
		}
	}
}
