using System;
using System.IO;
using Garsatra.Commands;
using Garsatra.Files;
using Garsatra.Logs;

namespace Garsatra.Server
{
	/// <summary>
	/// An upload into a folder of a file server (FTP, WebDAV): the file is named after the title,
	/// transliterated and without spaces; the link is the server's base URL plus that name; each
	/// upload goes to the latest uploads.
	/// </summary>
	public abstract class FolderUploader : Uploader
	{
		/// <summary>
		/// The base URL of the uploaded files, from the settings.
		/// </summary>
		protected abstract string BaseUrl { get; }

		/// <summary>
		/// Writes data into the folder under fileName.
		/// </summary>
		protected abstract void Upload(Stream data, string fileName);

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
					Upload(stream, filename + "." + extension);
				}
				url = UploadFormatter.FormatBaseUrl(BaseUrl, filename, extension);
				result = ImplementResult.Success;
				AddPictureToLatest(thetitle.ToPureNameWithoutDate(), pngbuffer, extension, url);
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog(GetType().Name + ".Send", ex);
			}
			return result;
		}

		public ImplementResult SendFile(string filePath, string fileName, string folderId, out string url)
		{
			var result = ImplementResult.Fail;
			url = null;
			try
			{
				var filename = PrepareFileName(Path.GetFileName(fileName));
				using (var stream = File.OpenRead(filePath))
				{
					Upload(stream, filename);
				}
				url = UploadFormatter.FormatBaseUrl(BaseUrl, filename);
				result = ImplementResult.Success;
				AddFileToLatest(fileName, url);
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog(GetType().Name + ".SendFile", ex);
			}
			return result;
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
