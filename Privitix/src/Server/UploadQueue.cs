using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Garsatra.Analytics;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.SystemTools;
using Garsatra.Transport;

namespace Garsatra.Server
{
	/// <summary>
	/// Uploads the queued pictures one at a time off the UI thread, then shortens, copies and opens
	/// the link as the settings ask.
	/// </summary>
	public class UploadQueue
	{
		private static readonly UploadQueue instance = new UploadQueue();

		private readonly Queue<ImageRequest> requests = new Queue<ImageRequest>();
		private bool working;

		public static UploadQueue Instance
		{
			get { return instance; }
		}

		public void Enqueue(ImageRequest request)
		{
			lock (requests)
			{
				requests.Enqueue(request);
				if (working)
				{
					return;
				}
				working = true;
			}
			ThreadPool.QueueUserWorkItem(Work);
		}

		private void Work(object state)
		{
			while (true)
			{
				ImageRequest request;
				lock (requests)
				{
					if (requests.Count == 0)
					{
						working = false;
						return;
					}
					request = requests.Dequeue();
				}
				Upload(request);
			}
		}

		private static void Upload(ImageRequest request)
		{
			try
			{
				var uploader = request.Uploader ?? UploaderFactory.GetUploader();
				int errorcode;
				string url;
				bool allowmodify;
				var result = uploader.Send(request.Buffer, request.Title, request.Extension, request.Format, request.FromEditor, request.FolderId, out errorcode, out url, out allowmodify);
				if (result == ImplementResult.Success)
				{
					AnalyticsCollector.ImageUploadSuccess("UploadQueue.Upload", request.FromEditor);
					HandleLink(request, url);
				}
				else
				{
					AnalyticsCollector.ImageUploadFail("UploadQueue.Upload", request.FromEditor, errorcode, result.ToString());
					NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Text(Phrases.Notify_ImageNotLoaded), 2);
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("UploadQueue.Upload", ex);
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Text(Phrases.Notify_ImageNotLoaded), 2);
			}
		}

		/// <summary>
		/// CopyLinkIndex: 0 copies nothing, 1 the link to the page, 2 the link to the image (without
		/// a trailing "/"), 3 the picture. A copied link is shortened when ShortLinks is set.
		/// </summary>
		private static void HandleLink(ImageRequest request, string url)
		{
			var mode = SettingsManager.Instance.CopyLinkIndex;
			var link = url ?? string.Empty;
			var linkCopied = false;
			var imageCopied = false;
			if (mode == 2)
			{
				link = link.TrimEnd('/');
			}
			if (mode == 1 || mode == 2)
			{
				if (SettingsManager.Instance.ShortLinks)
				{
					link = LinkShortener.ShortenUrl(link);
				}
				MainCommand.ExecuteInMainThread(() => linkCopied = ClipboardHelper.SetText(link));
			}
			else if (mode == 3)
			{
				MainCommand.ExecuteInMainThread(() => imageCopied = ClipboardHelper.SetImage(request.Picture));
			}

			if (SettingsManager.Instance.CheckOpenInBrowser && link != string.Empty)
			{
				Open(link);
			}
			if (!string.IsNullOrEmpty(request.ShareUrl) && !string.IsNullOrEmpty(url))
			{
				Open(request.ShareUrl + UrlCoder.Encode(url));
			}

			string description = null;
			if (imageCopied)
			{
				description = LanguageManager.Instance.Notify_ImageCopiedToTheClipboard;
			}
			else if (linkCopied)
			{
				description = LanguageManager.Instance.Notify_LinkCopied;
			}
			NotificationManager.Instance.ShowUploadResult(LanguageManager.Instance.Text(Phrases.Notify_ImageUploaded), description, link, 3);
		}

		private static void Open(string address)
		{
			try
			{
				Process.Start(address);
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("UploadQueue.Open", ex);
			}
		}
	}
}
