/*
 * Uploads images and files over SFTP with SSH.NET, using the host, port, user, folder and base URL
 * from SettingsManager. Each operation loads a private key when RSAKeyPath names an existing file
 * and otherwise uses the decrypted stored password. SetupSFTP builds the client from these
 * settings. During the upload, Callback_Progress turns byte counts into a percentage of
 * progressTotal. On success a URL is formatted and the item is added to the latest uploads. The
 * key file is disposed after every operation, and CheckConnection also reports its outcome to
 * analytics.
 */
using System;
using System.IO;
using System.Threading;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Files;
using Garsatra.GoogleAnalytics;
using Garsatra.Logs;
using Garsatra.Notifications;
using Renci.SshNet;

namespace Garsatra.Server
{
	public class SFTPUploader : Uploader
	{
		delegate void Caller(int port);
		private const int CheckTimeout = 6000; //6 seconds
		private static ManualResetEvent checkevent;
		/// <summary>
		/// progressIndex and progressTotal are set for each upload before data is sent and are read
		/// by Callback_Progress.
		/// </summary>
		private int progressIndex;
		private double progressTotal;

		#region CheckConnection
		/// <summary>
		/// Connects, lists the configured folder, and disconnects. Success requires all three steps
		/// to finish without an exception, and any failure is logged and gives false.
		/// </summary>
		public static bool CheckConnection()
		{
			var result = false;
			checkevent = new ManualResetEvent(false);
			PrivateKeyFile keyFile = null;
			try
			{
				// A missing user or host, or an unreadable key, throws here: the test fails.
				keyFile = SetKeyFile();
				using (var sftpclient = SetupSFTP(keyFile))
				{
					sftpclient.Connect();
						sftpclient.ListDirectory(SettingsManager.Instance.SFTP_folder);
					sftpclient.Disconnect();
					result = true;
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("SFTPUploader", ex);
				result = false;
			}
			// The key is disposed only after the using block has disposed the client that held it.
			DisposeKeyFile(keyFile);
			if (result)
			{
				GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("preferences_account", "SFTP", "test_connection_successful");
			} else
			{
				GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("preferences_account", "SFTP", "test_connection_fail");
			}
			return result;
		}

		private static void Callback(IAsyncResult result)
		{
			checkevent.Set();
		}
		#endregion

		#region Send
		public ImplementResult Send(byte[] pngBuffer, FileTitle thetitle, string extension, string formatToSend, bool fromEditor, string folderid, out int errorcode, out string url, out bool allowmodify)
		{
			var result = ImplementResult.Incorrect;
			url = null;
			errorcode = 0;
			allowmodify = false;
			// The name is built without an extension, because the extension is passed separately
			// to the path and URL formatting.
			var filename = PrepareFileName(thetitle.ToFileName());
			PrivateKeyFile keyFile = null;
			try
			{
				keyFile = SetKeyFile();
				using (var sftpclient = SetupSFTP(keyFile))
				{
					try
					{
						progressIndex = NotificationManager.Instance.ShowProgress("");
						sftpclient.Connect();
						using (var ms = new MemoryStream(pngBuffer))
						{
							// progressTotal is set before UploadFile, so the progress callback
							// divides by the real length of the buffer.
							progressTotal = ms.Length;
							sftpclient.UploadFile(ms, UploadFormatter.FormatSFTPPath(SettingsManager.Instance.SFTP_folder, filename, extension), Callback_Progress);
						}
						sftpclient.Disconnect();
						url = UploadFormatter.FormatBaseUrl(SettingsManager.Instance.SFTP_baseURL, filename, extension);
						result = ImplementResult.Success;
						// If the history command throws, the inner catch turns the result into
						// Fail even though the file was already uploaded.
						var command = new AddPictureToLatestCommand(thetitle.ToPureNameWithoutDate(), DateTime.Now, pngBuffer, extension, url);
						command.Execute();
					}
					catch (Exception e)
					{
						Logger.Instance.WriteExceptionToLog("SFTPUploader.Send", e);
						result = ImplementResult.Fail;
						NotificationManager.Instance.HideProgress(progressIndex);
					}
					finally
					{
						// Hides the progress notification on both the success path and the failure
						// path.
						NotificationManager.Instance.HideProgress(progressIndex);
					}
				}
			}
			catch (Exception e)
			{
				// An unreadable key file or a bad port or host throws before the upload starts.
				Logger.Instance.WriteExceptionToLog("SFTPUploader.Send", e);
				result = ImplementResult.Fail;
			}
			DisposeKeyFile(keyFile);
			return result;
		}

		private string PrepareFileName(string title)
		{
			return NameTranslator.ReplaceSpacesWithDashes(NameTranslator.Translit(title));
		}

		/// <summary>
		/// SSH.NET reports a running byte count; the progress bar gets it as a percentage of the
		/// upload's length.
		/// </summary>
		private void Callback_Progress(ulong bytesWritten)
		{
			// Zero counts are skipped. Otherwise, for example, 512 of 2048 bytes gives 512 * 100 /
			// 2048 = 25, and progressTotal is a double, so the division does not truncate.
			if (bytesWritten != 0)
			{
				NotificationManager.Instance.SetProgress(progressIndex, bytesWritten * 100 / progressTotal);
			}
		}

		#endregion

		#region SetupSFTP
		/// <summary>
		/// If SFTP_port cannot be converted, for example "abc", the error is logged and port 22 is
		/// used.
		/// </summary>
		public static SftpClient SetupSFTP(PrivateKeyFile keyFile)
		{
			SftpClient sftpclient;
			var port = 22;
			try
			{
				port = Convert.ToInt32(SettingsManager.Instance.SFTP_port);
			}
			catch (Exception exception)
			{
				Logger.Instance.WriteExceptionToLog("SetupSFTP", exception);
			}
			// Key authentication takes precedence. The decrypted password is used only when no key
			// file was loaded.
			if (keyFile != null)
			{
				sftpclient = new SftpClient(UploadFormatter.PrepareSFTPHostName(SettingsManager.Instance.SFTP_host),
					port,
					SettingsManager.Instance.SFTP_user, keyFile);
			}
			else
			{
				sftpclient = new SftpClient(UploadFormatter.PrepareSFTPHostName(SettingsManager.Instance.SFTP_host),
					port,
					SettingsManager.Instance.SFTP_user, DataProtector.Decrypt(SettingsManager.Instance.SFTP_password));
			}
			return sftpclient;
		}
		#endregion

		#region SendFile
		public ImplementResult SendFile(string filePath, string fileName, string folderId, out string url)
		{
			var result = ImplementResult.Incorrect;
			url = null;
			// Only the last path segment of fileName becomes the remote name, while the full
			// fileName is still recorded in the history command.
			var filename = PrepareFileName(Path.GetFileName(fileName));
			PrivateKeyFile keyFile = null;
			try
			{
				keyFile = SetKeyFile();
				using (var sftpClient = SetupSFTP(keyFile))
				{
					try
					{
						progressIndex = NotificationManager.Instance.ShowProgress("");
						sftpClient.Connect();
						// The file is opened read-only, and the stream is disposed right after the
						// upload, before the disconnect.
						using (var strm = new FileStream(filePath, FileMode.Open, FileAccess.Read))
						{
							progressTotal = strm.Length;
							sftpClient.UploadFile(strm, UploadFormatter.FormatSFTPPath(SettingsManager.Instance.SFTP_folder, filename), Callback_Progress);
						}
						sftpClient.Disconnect();
						url = UploadFormatter.FormatBaseUrl(SettingsManager.Instance.SFTP_baseURL, filename);
						result = ImplementResult.Success;
						var command = new AddFileToLatestCommand(fileName, DateTime.Now, url);
						command.Execute();
					}
					catch (Exception e)
					{
						NotificationManager.Instance.HideProgress(progressIndex);
						Logger.Instance.WriteExceptionToLog("SFTPUploader.Send", e);
						result = ImplementResult.Fail;
					}
					finally
					{
						NotificationManager.Instance.HideProgress(progressIndex);
					}
				}
			}
			catch (Exception e)
			{
				// An unreadable key file or a bad port or host throws before the upload starts.
				Logger.Instance.WriteExceptionToLog("SFTPUploader.SendFile", e);
				result = ImplementResult.Fail;
			}
			DisposeKeyFile(keyFile);
			return result;
		}
		#endregion

		/// <summary>
		/// Returns null when the path is empty or the file does not exist, which selects password
		/// authentication. An unreadable key makes the PrivateKeyFile constructor throw, and each
		/// caller catches that.
		/// </summary>
		private static PrivateKeyFile SetKeyFile()
		{
			var keypath = SettingsManager.Instance.RSAKeyPath;
			if (!string.IsNullOrEmpty(keypath) && File.Exists(keypath))
			{
				return new PrivateKeyFile(keypath);
			}
			return null;
		}

		/// <summary>
		/// Exceptions from Dispose are swallowed, so cleanup cannot replace the result the caller
		/// has already computed.
		/// </summary>
		private static void DisposeKeyFile(PrivateKeyFile keyFile)
		{
			try
			{
				if (keyFile != null)
				{
					keyFile.Dispose();
				}

			}
			catch
			{

			}
		}
	}
}
