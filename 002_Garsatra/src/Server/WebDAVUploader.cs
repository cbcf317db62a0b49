using System;
using System.IO;
using System.Net;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Files;
using Garsatra.Logs;
using Garsatra.Transport;

namespace Garsatra.Server
{
	/// <summary>
	/// Uploads into WebDAV_folder on the WebDAV server of the settings with PUT; the link is
	/// WebDAV_baseURL plus the file name.
	/// </summary>
	public class WebDAVUploader : Uploader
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

		#region Send
		public ImplementResult Send(byte[] pngbuffer, FileTitle thetitle, string extension, string formatToSend, bool fromEditor, string folderid, out int errorcode, out string url, out bool allowmodify)
		{
			var result = ImplementResult.Fail;
			errorcode = 0;
			allowmodify = false;
			url = null;
			try
			{
				var filename = PrepareFileName(thetitle.ToFileName());
				using (var stream = new MemoryStream(pngbuffer))
				{
					Upload(stream, filename + "." + extension, Mimes.GetMimeType(extension));
				}
				url = UploadFormatter.FormatBaseUrl(SettingsManager.Instance.WebDAV_baseURL, filename, extension);
				result = ImplementResult.Success;
				AddPictureToLatest(thetitle.ToPureNameWithoutDate(), pngbuffer, extension, url);
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("WebDAVUploader.Send", ex);
			}
			return result;
		}
		#endregion

		#region SendFile
		public ImplementResult SendFile(string filePath, string fileName, string folderId, out string url)
		{
			var result = ImplementResult.Fail;
			url = null;
			try
			{
				var filename = PrepareFileName(Path.GetFileName(fileName));
				using (var stream = File.OpenRead(filePath))
				{
					Upload(stream, filename, Mimes.GetMimeType(Path.GetExtension(filename).TrimStart('.')));
				}
				url = UploadFormatter.FormatBaseUrl(SettingsManager.Instance.WebDAV_baseURL, filename);
				result = ImplementResult.Success;
				AddFileToLatest(fileName, url);
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("WebDAVUploader.SendFile", ex);
			}
			return result;
		}
		#endregion

		private static void Upload(Stream data, string fileName, string contentType)
		{
			var request = CreateRequest(FolderAddress() + "/" + Uri.EscapeDataString(fileName), "PUT");
			request.ContentType = contentType;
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

		private static string PrepareFileName(string title)
		{
			return NameTranslator.ReplaceSpacesWithDashes(NameTranslator.Translit(title));
		}

		private static void AddPictureToLatest(string title, byte[] picture, string extension, string url)
		{
			new AddPictureToLatestCommand(title, DateTime.Now, picture, extension, url).Execute();
		}

		private static void AddFileToLatest(string title, string url)
		{
			new AddFileToLatestCommand(title, DateTime.Now, url).Execute();
		}
	}
}
