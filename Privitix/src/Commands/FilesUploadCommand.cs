/*
 * Uploads one file on a pool thread and reports the result as FilesUploadedEventArgs through
 * CommandFinished. A share prefix or forceMs selects ToGarsatraUploader; otherwise UploaderFactory
 * chooses. With ToGarsatraUploader, image files go through TryUploadImage and anything else
 * through SendFile. After success it shortens, copies and opens the link as the settings say,
 * opens the share page and shows a notification, with clipboard work marshalled to the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using Garsatra.AppSettings;
using System.Windows.Media.Imaging;
using Garsatra.Logs;
using System.IO;
using Garsatra.Language;
using Garsatra.Server;
using Garsatra.Notifications;
using Garsatra.SystemTools;
using System.Threading;
using Garsatra.Editor.View;
using Garsatra.Measure;
using Garsatra.Files;
using Garsatra.Transport;

namespace Garsatra.Commands
{
	public class FileUploadCommand:MainCommand
	{
		private string path;
		private string folder;
		private string shareUrl;
		private bool forceMs;

		public FileUploadCommand(string filePath, string folderId, string theShareUrl, bool forceGarsatraUpload)
		{
			path = filePath;
			folder = folderId;
			shareUrl = theShareUrl;
			forceMs = forceGarsatraUpload;
		}

		protected override void ImplementCommand()
		{
			// Aborts with a failed CommandFinished, so a waiting caller can keep its file.
			if (SettingsManager.Instance.UploadMethodIndex == 0 && !SettingsManager.Instance.IsLoggedIn)
			{
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_YouHaveToLogIn, 2);
				WindowsManager.ShowLoginWindow();
				RaiseCommandFinished(new FilesUploadedEventArgs(false, String.Empty));
				return;
			}
			

			ThreadPool.QueueUserWorkItem((obj) =>
				{
					try
					{
						bool isLinkCopied = false;
						bool isImageCopied = false;
						string url;
						Uploader uploader;
						bool isImage = false;
						if (!string.IsNullOrEmpty(shareUrl) || forceMs)
						{
							uploader = new ToGarsatraUploader();
						}
						else
						{
							uploader = UploaderFactory.GetUploader();
						}

						ImplementResult result = ImplementResult.Fail;

						// Non-image files, or a failed image send, fall back to SendFile with the
						// file's name.
						if (uploader is ToGarsatraUploader && TryUploadImage(uploader as ToGarsatraUploader, path, folder, out url))
						{
							result = ImplementResult.Success;
							isImage = true;
						}
						else
						{
							result = uploader.SendFile(path, Path.GetFileName(path), folder, out url);
						}

						string urlToCopy = url;
						if (result == ImplementResult.Success)
						{
							if (!string.IsNullOrEmpty(urlToCopy))
							{
								// Mode 0 copies nothing, mode 3 with an image copies the picture
								// itself, and any other non-zero mode copies the link.
								int urlCopyMode = SettingsManager.Instance.CopyLinkIndex;

								try
								{
									// Shortening is skipped in mode 0 and for images copied as
									// pictures; if the shortener throws, the error is logged and
									// the long link is kept.
									if (urlCopyMode != 0 && !(urlCopyMode == 3 && isImage) && SettingsManager.Instance.ShortLinks == true)
									{
										urlToCopy = LinkShortener.ShortenUrl(urlToCopy);
									}
								}
								catch (Exception ex)
								{
									Logger.Instance.WriteExceptionToLog("FilesDroppedCommand.uploadCmd_CommandFinished", ex);
								}

								if (isImage && urlCopyMode == 3)
								{
									// ExecuteInMainThread waits for the clipboard call, so
									// isImageCopied is set before the description is chosen below.
									MainCommand.ExecuteInMainThread(() =>
										{
											isImageCopied = CopyImageToBuffer(path);
										});
								}
								else if (urlCopyMode != 0)
								{
									MainCommand.ExecuteInMainThread(() =>
										{
											isLinkCopied = ClipboardHelper.SetText(urlToCopy);
										});
								}

								if (SettingsManager.Instance.CheckOpenInBrowser)
								{
									try
									{
										// Opens the link as copied, which may be the shortened
										// one.
										System.Diagnostics.Process.Start(urlToCopy);
									}
									catch (Exception ex)
									{
										Logger.Instance.WriteExceptionToLog("FilesDroppedCommand.uploadCmd_CommandFinished", ex);
									}
								}
							}

							if (!String.IsNullOrEmpty(shareUrl) && !String.IsNullOrEmpty(url))
							{
								try
								{
									// Shares the original long url, URL-encoded and appended to
									// the share prefix.
									System.Diagnostics.Process.Start(shareUrl + UrlCoder.Encode(url));
								}
								catch (Exception ex)
								{
									Logger.Instance.WriteExceptionToLog("Failed to share uploaded file", ex);
								}
							}

							string description = null;
							if (isLinkCopied)
							{
								description = LanguageManager.Instance.Notify_LinkCopied;
							}

							// With neither flag set, description stays null.
							if (isImageCopied)
							{
								description = LanguageManager.Instance.Notify_ImageCopiedToTheClipboard;
							}
							NotificationManager.Instance.ShowUploadResult(LanguageManager.Instance.Notify_FileUploadSuccess, description, urlToCopy, 3);

							// The event carries the unshortened url.
							RaiseCommandFinished(new FilesUploadedEventArgs(true, url));
						}
						else
						{
							NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FileUploadFail, 2);
							RaiseCommandFinished(new FilesUploadedEventArgs(false, String.Empty));
						}
					}
					catch (Exception ex)
					{
						// Any exception in the worker, including one from the uploader, still ends
						// in a failed CommandFinished.
						NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FileUploadFail, 2);
						Logger.Instance.WriteExceptionToLog("FilesDroppedCommand.ImplementCommand", ex);
						RaiseCommandFinished(new FilesUploadedEventArgs(false, String.Empty));
					}


				}
			);
		}

		private bool CopyImageToBuffer(string imagePath)
		{
			bool result = false;

			try
			{
				// Loads the picture from the file path; any load or clipboard error is logged and
				// returned as false.
				result = ClipboardHelper.SetImage(new BitmapImage(new Uri(imagePath)));
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("FileUploadCommand.CopyImageToBuffer", ex);
			}

			return result;
		}

		private bool TryUploadImage(ToGarsatraUploader uploader, string path, string folderId, out string url)
		{
			bool result = false;
			url = String.Empty;

			if (uploader == null)
			{
				return false;
			}


			try
			{
				// Lower-casing makes the match case-insensitive, so 'Shot.PNG' qualifies.
				string fileExtension = Path.GetExtension(path).ToLower();

				if (fileExtension == ".png" || fileExtension == ".jpg" || fileExtension == ".jpeg" || fileExtension == ".bmp")
				{
					//read file to bytes
					byte[] buf;
					int blockSize = 1024;

					using (MemoryStream ms = new MemoryStream())
					{
						using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
						{
							byte[] block = new byte[blockSize];
							int sizeRead;

							// Reads the whole file into memory in 1024-byte blocks, so buf holds
							// every byte.
							while ((sizeRead = fs.Read(block, 0, blockSize)) > 0)
							{
								ms.Write(block, 0, sizeRead);
							}

							buf = ms.ToArray();
						}
					}

					string fileType;
					string fileFormatForSent;

					// '.jpg' and '.jpeg' both send type 'jpeg' with format 'jpg', '.bmp' sends
					// 'x-ms-bmp' with 'bmp', and only '.png' reaches the last branch.
					if (fileExtension == ".jpg" || fileExtension == ".jpeg")
					{
						fileType = "jpeg";
						fileFormatForSent = "jpg";
					}
					else if (fileExtension == ".bmp")
					{
						fileType = "x-ms-bmp";
						fileFormatForSent = "bmp";
					}
					else
					{
						fileType = "png";
						fileFormatForSent = "png";
					}

					// The title is the file name without its extension plus the current UTC time.
					FileTitle fileTitle = new FileTitle(Path.GetFileNameWithoutExtension(path), DateTime.UtcNow);


					int errorcode;
					bool allowmodify;
					ImplementResult sendResult = uploader.Send(buf, fileTitle, fileFormatForSent, fileType, false, folderId, out errorcode, out url, out allowmodify);

					if (sendResult == ImplementResult.Success)
					{
						result = true;

						if (SettingsManager.Instance.CopyLinkIndex == 2) //hack to prevent url copy with last "/"
						{
							// For example, a link ending in 'abc/' becomes one ending in 'abc'.
							url = url.EndsWith("/") ? url.Substring(0, url.Length - 1) : url;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("FileUploadCommand.TryUploadImage", ex);
				result = false;
			}

			// False for non-image extensions, failed sends and exceptions, which sends the caller
			// to SendFile.
			return result;
		}
	}

	/// <summary>
	/// Result of FileUploadCommand: the success flag and the uploaded url, which is empty on
	/// failure.
	/// </summary>
	public class FilesUploadedEventArgs : CommandFinishedEventArgs
	{
		private bool isSucceeded = true;
		private string url = string.Empty;

		public FilesUploadedEventArgs(bool result, string theUrl)
		{
			isSucceeded = result;
			url = theUrl;
		}

		public bool Succeeded
		{ get { return isSucceeded; } }

		public string Url
		{ get { return url; } }
	}
}
