using System;
using System.IO;
using System.Net;
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Transport;

namespace Garsatra.Server
{
	/// <summary>
	/// Uploads into WebDAV_folder on the WebDAV server of the settings with PUT; the link is
	/// WebDAV_baseURL plus the file name.
	/// </summary>
	public class WebDAVUploader : FolderUploader
	{
		private const int Timeout = 60000;

		#region CheckConnection
		/// <summary>
		/// Succeeds when the server accepts the login and answers PROPFIND on WebDAV_folder.
		/// </summary>
		public static bool CheckConnection()
		{
			try
			{
				var request = CreateRequest(FolderAddress() + "/", "PROPFIND");
				request.Headers.Add("Depth", "0");
				using (request.GetResponse())
				{
				}
				return true;
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("WebDAVUploader.CheckConnection", ex);
				return false;
			}
		}
		#endregion

		protected override string BaseUrl
		{
			get { return SettingsManager.Instance.WebDAV_baseURL; }
		}

		protected override void Upload(Stream data, string fileName)
		{
			var request = CreateRequest(FolderAddress() + "/" + Uri.EscapeDataString(fileName), "PUT");
			request.ContentType = Mimes.GetMimeType(Path.GetExtension(fileName).TrimStart('.'));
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
		/// scheme://host:port/folder, without a trailing slash; a host without a scheme is http.
		/// </summary>
		private static string FolderAddress()
		{
			var builder = new UriBuilder(SettingsManager.Instance.WebDAV_host);
			int port;
			if (int.TryParse(SettingsManager.Instance.WebDAV_port, out port))
			{
				builder.Port = port;
			}
			builder.Path = SettingsManager.Instance.WebDAV_folder.Trim('/');
			return builder.Uri.AbsoluteUri.TrimEnd('/');
		}

		private static HttpWebRequest CreateRequest(string address, string method)
		{
			var request = (HttpWebRequest)WebRequest.Create(address);
			request.Method = method;
			request.Credentials = new NetworkCredential(SettingsManager.Instance.WebDAV_user, DataProtector.Decrypt(SettingsManager.Instance.WebDAV_password));
			request.Timeout = Timeout;
			new StandardHttpSettings().ApplySettings(address, ref request);
			return request;
		}
	}
}
