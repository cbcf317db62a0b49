using System;
using System.IO;
using System.Net;
using Garsatra.AppSettings;
using Garsatra.Logs;

namespace Garsatra.Server
{
	/// <summary>
	/// Uploads into FTP_folder on the FTP server of the settings; the link is FTP_baseURL plus the
	/// file name.
	/// </summary>
	public class FTPUploader : FolderUploader
	{
		private const int Timeout = 60000;

		#region CheckConnection
		/// <summary>
		/// Succeeds when the server accepts the login and lists FTP_folder.
		/// </summary>
		public static bool CheckConnection()
		{
			try
			{
				var request = CreateRequest(FolderAddress() + "/", WebRequestMethods.Ftp.ListDirectory);
				using (request.GetResponse())
				{
				}
				return true;
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("FTPUploader.CheckConnection", ex);
				return false;
			}
		}
		#endregion

		protected override string BaseUrl
		{
			get { return SettingsManager.Instance.FTP_baseURL; }
		}

		protected override void Upload(Stream data, string fileName)
		{
			var request = CreateRequest(FolderAddress() + "/" + Uri.EscapeDataString(fileName), WebRequestMethods.Ftp.UploadFile);
			request.ContentLength = data.Length;
			using (var requestStream = request.GetRequestStream())
			{
				data.CopyTo(requestStream);
			}
			using (request.GetResponse())
			{
			}
		}

		/// <summary>
		/// ftp://host:port/folder, without a trailing slash. The host may carry its own scheme.
		/// </summary>
		private static string FolderAddress()
		{
			var host = SettingsManager.Instance.FTP_host;
			var builder = new UriBuilder(host.Contains("://") ? host : "ftp://" + host);
			int port;
			if (int.TryParse(SettingsManager.Instance.FTP_port, out port))
			{
				builder.Port = port;
			}
			builder.Path = SettingsManager.Instance.FTP_folder.Trim('/');
			return builder.Uri.AbsoluteUri.TrimEnd('/');
		}

		private static FtpWebRequest CreateRequest(string address, string method)
		{
			var request = (FtpWebRequest)WebRequest.Create(address);
			request.Method = method;
			request.Credentials = new NetworkCredential(SettingsManager.Instance.FTP_user, DataProtector.Decrypt(SettingsManager.Instance.FTP_password));
			request.UsePassive = SettingsManager.Instance.CheckFTPpassive;
			request.UseBinary = true;
			request.KeepAlive = false;
			request.Timeout = Timeout;
			// An HTTP proxy cannot carry FTP uploads.
			request.Proxy = null;
			return request;
		}
	}
}
