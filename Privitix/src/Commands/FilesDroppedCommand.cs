/*
 * Turns dropped files or folders into one uploadable file and uploads it once the file is ready
 * and sending is allowed. A pool worker builds the file, which is either the single dropped file
 * or a temporary zip, and signals fileNameCreated and fileReady. canUpload is set by whichever
 * path grants permission. In upload method 0, a logged-in user first picks a folder or a social
 * share in a ShareWindow, and a logged-out user is sent to log in. Other methods upload at once.
 * FileUploadCommand does the sending, after which any temporary zip is deleted and CommandFinished
 * reports the result.
 */
using System;
using System.Collections.Generic;
using Garsatra.AppSettings;
using System.IO;
using System.Threading;
using Ionic.Zip;
using Garsatra.Logs;
using Garsatra.Language;
using Garsatra.Server;
using Garsatra.Notifications;
using Garsatra.Dropzone;
using Garsatra.Editor.View.Components;
using Garsatra.Measure;
using System.Windows;
using Garsatra.Transport;

namespace Garsatra.Commands
{
	public class FilesDroppedCommand:MainCommand
	{
		private List<string> filePaths;
		private bool isZip = false;
		private string filePath;
		private string folderId;
		private string shareUrl;
		private bool forceMsUpload;
		/// <summary>
		/// Set once shownName holds the name shown in the share window; ImplementCommand waits on
		/// it before loading folders.
		/// </summary>
		private ManualResetEvent fileNameCreated = new ManualResetEvent(false);
		/// <summary>
		/// Set once filePath points at the file to send; the upload worker waits up to one minute
		/// for it.
		/// </summary>
		private ManualResetEvent fileReady = new ManualResetEvent(false);
		/// <summary>
		/// Set by a share choice, by a successful login or at once for non-zero upload methods; the
		/// upload worker waits on it with no timeout.
		/// </summary>
		private ManualResetEvent canUpload = new ManualResetEvent(false);
		private string shownName;
		/// <summary>
		/// Drop point in the units MeasuresProvider converts from; the share window is placed
		/// beside it.
		/// </summary>
		private Point basePoint;

		private ShareWindow shwindow;
		private List<Folder> folders;


		public FilesDroppedCommand(IEnumerable<string> files, Point touched)
		{
			filePaths = new List<string>(files);
			basePoint = touched;
		}

		protected override void ImplementCommand()
		{
			if (filePaths.Count > 0)
			{
				// The file is built on a worker while folder loading or login goes on here.
				AsyncPrepareFile();

				if (SettingsManager.Instance.UploadMethodIndex == 0)
				{
					forceMsUpload = true;

					if (SettingsManager.Instance.IsLoggedIn)
					{
						// Blocks this thread for up to 60000 ms (1 * 60 * 1000) until the worker
						// knows the shown name, which the share window displays.
						if (fileNameCreated.WaitOne(1 * 60 * 1000, false))
						{
							var cmd = new LoadFoldersCommand();
							cmd.CommandFinished += FoldersUploaded;
							cmd.Execute();
						}
						else
						{
							Logger.Instance.WriteMessageToLog("FilesDroppedCommand[Waiting format name]", "Haven't received formatted name");
						}
					}
					else
					{
						WindowsManager.ShowLoginWindow();
						// Login completes later; Settings_Changed sets canUpload when IsLoggedIn
						// turns true.
						SettingsManager.Instance.PropertyChanged += Settings_Changed;
						
						// Queued now; the worker stays blocked until the file is ready and
						// canUpload is set.
						AsyncUpload();
					}
				}
				else
				{
					// Other upload methods need no folder choice or login, so the upload is
					// allowed immediately.
					canUpload.Set();
					AsyncUpload();
				}
			}
		}

		private void FoldersUploaded(object sender, CommandFinishedEventArgs e)
		{
			// Other argument types are ignored, so no share window appears.
			var args = e as LoadFoldersEnd;

			if (args != null)
			{
				folders = args.folders;
				// The window must be created on the UI thread, while this handler runs on
				// LoadFoldersCommand's pool thread.
				MainCommand.ExecuteInMainThread(ShowShareWindow);
			}
		}

		private void ShowShareWindow()
		{
			shwindow = new ShareWindow();
			shwindow.FileName = shownName;
			shwindow.flist.Folders = folders;

			shwindow.flist.Share += flist_Share;
			shwindow.flist.SpecialShare += flist_SpecialShare;

			shwindow.Show();

			// Done after Show because it reads the window's ActualWidth and ActualHeight.
			SetWndLeftTop(shwindow);
		}

		private void SetWndLeftTop(ShareWindow wnd)
		{
			try
			{
				BigScreenMeasures closestScreen = null;
				Point pt = new Point(MeasuresProvider.FromUnitsToPixelsX(basePoint.X), MeasuresProvider.FromUnitsToPixelsY(basePoint.Y));
				// Finds the screen whose pixel bounds contain the drop point; with overlapping
				// screens the last match wins, and with none the window keeps the position Show
				// gave it.
				foreach (var screen in ScreenProvider.EnumerateBigScreens())
				{
					if (pt.X <= screen.RightInPixels && pt.X >= screen.LeftInPixels
						&& pt.Y <= screen.BottomInPixels && pt.Y >= screen.TopInPixels)
					{
						closestScreen = screen;
					}
				}

				if (closestScreen != null)
				{
					double dLeft = Math.Abs(closestScreen.LeftInPixels - pt.X);
					double dRight = Math.Abs(closestScreen.RightInPixels - pt.X);
					double dTop = Math.Abs(closestScreen.TopInPixels - pt.Y);
					double dBottom = Math.Abs(closestScreen.BottomInPixels - pt.Y);

					// Opens toward the side with more room: on a screen spanning 0..1920 px, a
					// drop at 1500 gives dLeft 1500 > dRight 420, so the window's right edge sits
					// at the drop point. Placement uses basePoint units, and pixels only for this
					// comparison.
					if (dLeft > dRight)
					{
						wnd.Left = basePoint.X - wnd.ActualWidth;
					}
					else
					{
						wnd.Left = basePoint.X;
					}

					if (dTop > dBottom)
					{
						wnd.Top = basePoint.Y - wnd.ActualHeight;
					}
					else
					{
						wnd.Top = basePoint.Y;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("FilesDroppedCommand.SetWndLeftTop", ex);
			}
		}

		void flist_Share(object sender, ShareEventArgs ea)
		{
			folderId = ea.FolderId;
			canUpload.Set();
			AsyncUpload();
			MainCommand.ExecuteInMainThread(CloseShWindow);
		}

		void flist_SpecialShare(object sender, SpecialShareEventArgs ea)
		{
			// Targets without a case leave shareUrl null; a set prefix makes FileUploadCommand
			// open the prefix plus the encoded link after uploading.
			switch (ea.Target)
			{
				case SpecialShareTarget.Facebook:
					shareUrl = "https://www.facebook.com/sharer/sharer.php?u=";
					break;
				case SpecialShareTarget.Twitter:
					shareUrl = "https://twitter.com/share?url=";
					break;
			}

			canUpload.Set();
			AsyncUpload();
			MainCommand.ExecuteInMainThread(CloseShWindow);
		}

		private void CloseShWindow()
		{
			shwindow.Close();
		}

		private void Settings_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs ea)
		{
			if (ea.PropertyName == "IsLoggedIn")
			{
				// Unsubscribes on the first IsLoggedIn change, whatever its value, so this handler
				// acts at most once.
				SettingsManager.Instance.PropertyChanged -= Settings_Changed;

				if (SettingsManager.Instance.IsLoggedIn == true)
				{
					canUpload.Set();
				}
			}
		}

		private void AsyncPrepareFile()
		{
			ThreadPool.QueueUserWorkItem((obj) =>
			{
				try
				{
					CreateFile();
				}
				catch (Exception ex)
				{
					Logger.Instance.WriteExceptionToLog("FilesDroppedCommand.AsyncPrepareFile", ex);
				}
			});
		}

		private void AsyncUpload()
		{
			ThreadPool.QueueUserWorkItem((obj) =>
			{
				// Waits up to one minute for the file, then without limit for permission; if the
				// file times out, nothing is uploaded and CommandFinished is not raised.
				if (fileReady.WaitOne(1 * 60 * 1000, false) && canUpload.WaitOne())
				{
					// folderId and shareUrl stay null unless a share choice set them.
					FileUploadCommand uploadCmd = new FileUploadCommand(filePath, folderId, shareUrl, forceMsUpload);
					uploadCmd.CommandFinished += uploadCmd_CommandFinished;
					uploadCmd.Execute();
				}
			});
		}

		private void uploadCmd_CommandFinished(object sender, CommandFinishedEventArgs ea)
		{
			// Runs on every finish, success or not, so a temporary zip is removed either way.
			DeleteTemporaryFile();
			var args = ea as FilesUploadedEventArgs;
			if (args != null)
			{
				RaiseCommandFinished(new DroppedUploadEventArgs(args.Succeeded));
			}
		}

		private void CreateFile()
		{
			if (filePaths.Count == 1)
			{
				string path = filePaths[0];

				// File.GetAttributes throws if the path does not exist. The worker only logs it,
				// so fileReady is never set.
				if ((File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory)
				{
					// A single folder is zipped; FormatZipPath sets shownName and fileNameCreated
					// along the way.
					filePath = CreateSingleDirArchive(path);
					fileReady.Set();
				}
				else
				{
					filePath = path;
					shownName = Path.GetFileName(filePath);
					fileNameCreated.Set();
					fileReady.Set();
				}
			}
			else
			{
				filePath = CreateZipArchive();
				fileReady.Set();
			}
		}

		private string CreateSingleDirArchive(string singleDirPath)
		{
			var zipPath = FormatZipPath();

			using (ZipFile zip = new ZipFile())
			{
				zip.AddDirectory(singleDirPath);

				zip.Save(zipPath);
			}
			
			// Marks filePath as a temporary archive, so DeleteTemporaryFile deletes archives only
			// and never a dropped original.
			isZip = true;
			return zipPath;
		}

		private string CreateZipArchive()
		{
			var zipPath = FormatZipPath();

			using (ZipFile zip = new ZipFile())
			{
				foreach (string path in filePaths)
				{
					if ((File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						// Folders keep their own name as a top-level folder in the archive, while
						// files go to the archive root; dropping 'docs' and 'a.txt' gives docs/...
						// and a.txt.
						zip.AddDirectory(path, Path.GetFileName(path));
					}
					else
					{
						zip.AddFile(path, "/");
					}
				}

				zip.Save(zipPath);
			}
			isZip = true;
			return zipPath;
		}

		private string FormatZipPath()
		{
			// Named after the first dropped item: dropping 'cat.png' and 'dog.png' gives
			// 'cat.png.zip' in the temp folder.
			var firstPath = Path.GetFileName(filePaths[0]);
			var zipName = String.Format("{0}.zip", firstPath);
			string zipPath = Path.Combine(Path.GetTempPath(), zipName);
			
			// An earlier archive with the same name is removed first, so Save writes a new file.
			if (File.Exists(zipPath))
			{
				File.Delete(zipPath);
			}

			shownName = Path.GetFileName(zipPath);
			fileNameCreated.Set();
			return zipPath;
		}

		private void DeleteTemporaryFile()
		{
			if (isZip)
			{
				try
				{
					File.Delete(filePath);
				}
				catch (Exception ex)
				{
					Logger.Instance.WriteExceptionToLog("FilesDroppedCommand.DeleteTemporaryFile", ex);
				}
			}
		}
	}


	/// <summary>
	/// Finish arguments for FilesDroppedCommand, carrying the success flag reported by
	/// FileUploadCommand.
	/// </summary>
	public class DroppedUploadEventArgs : CommandFinishedEventArgs
	{
		private bool isOk = false;
		public DroppedUploadEventArgs(bool success) { isOk = success; }
		
		public bool IsOk
		{ get { return isOk; } }
	}
}
