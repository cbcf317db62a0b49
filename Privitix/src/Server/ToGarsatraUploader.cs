using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Garsatra.Commands;
using Garsatra.Files;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.Transport;
using Garsatra.Transport.StandardRequests;

namespace Garsatra.Server
{
	/// <summary>
	/// Uploads to the user's account on the service (file/create); the answer's "url" is the link.
	/// </summary>
	public class ToGarsatraUploader : Uploader
	{
		private const int PreviewSize = 300;
		private int progressIndex;

		#region Send
		/// <summary>
		/// Sends the picture with its size and a PNG preview into the folder (null: the default
		/// one). errorcode is the service's error code when it refuses the upload.
		/// </summary>
		public ImplementResult Send(byte[] pngbuffer, FileTitle thetitle, string extension, string formatToSend, bool fromEditor, string folderid, out int errorcode, out string url, out bool allowmodify)
		{
			var result = ImplementResult.Fail;
			errorcode = ServerStandardAnswer.InvalidErrorCode;
			allowmodify = false;
			url = null;
			try
			{
				int width, height;
				byte[] preview;
				using (var stream = new MemoryStream(pngbuffer))
				using (var image = Image.FromStream(stream))
				{
					width = image.Width;
					height = image.Height;
					preview = MakePreview(image);
				}
				var answer = SendRequest(thetitle.ToPureNameWithoutDate(), folderid, "image/" + formatToSend, extension, width, height, pngbuffer, preview);
				if (answer.IsSucceded)
				{
					url = answer.GetItem<string>("url");
					result = ImplementResult.Success;
					var command = new AddPictureToLatestCommand(thetitle.ToPureNameWithoutDate(), DateTime.Now, pngbuffer, extension, url);
					command.Execute();
				}
				else
				{
					errorcode = answer.ErrorCode;
					Logger.Instance.WriteMessageToLog("ToGarsatraUploader.Send", string.Format("Upload refused: {0} {1}", answer.ErrorCode, answer.ErrorDescription));
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("ToGarsatraUploader.Send", ex);
			}
			return result;
		}

		/// <summary>
		/// The picture scaled down to fit PreviewSize, as PNG.
		/// </summary>
		private static byte[] MakePreview(Image image)
		{
			double scale = Math.Min(1.0, (double)PreviewSize / Math.Max(image.Width, image.Height));
			using (var preview = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
			using (var stream = new MemoryStream())
			{
				preview.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}
		#endregion

		#region SendFile
		/// <summary>
		/// Sends any file, typed by its extension, with no size and no preview.
		/// </summary>
		public ImplementResult SendFile(string filePath, string fileName, string folderId, out string url)
		{
			var result = ImplementResult.Fail;
			url = null;
			try
			{
				var extension = Path.GetExtension(fileName).TrimStart('.');
				var answer = SendRequest(fileName, folderId, Mimes.GetMimeType(extension), extension, 0, 0, File.ReadAllBytes(filePath), null);
				if (answer.IsSucceded)
				{
					url = answer.GetItem<string>("url");
					result = ImplementResult.Success;
					var command = new AddFileToLatestCommand(fileName, DateTime.Now, url);
					command.Execute();
				}
				else
				{
					Logger.Instance.WriteMessageToLog("ToGarsatraUploader.SendFile", string.Format("Upload refused: {0} {1}", answer.ErrorCode, answer.ErrorDescription));
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("ToGarsatraUploader.SendFile", ex);
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Sends the upload request while a progress notification follows it.
		/// </summary>
		private ServerStandardAnswer SendRequest(string title, string folderId, string mime, string extension, int width, int height, byte[] buffer, byte[] preview)
		{
			var request = new ImageUploadRequest();
			progressIndex = NotificationManager.Instance.ShowProgress("");
			request.UploadedPercent += request_UploadedPercent;
			try
			{
				return request.Send(title, folderId, mime, extension, width, height, buffer, preview);
			}
			finally
			{
				request.UploadedPercent -= request_UploadedPercent;
				NotificationManager.Instance.HideProgress(progressIndex);
			}
		}

		private void request_UploadedPercent(object sender, UploadedPercentEventArgs e)
		{
			NotificationManager.Instance.SetProgress(progressIndex, e.Percent * 100);
		}
	}
}
