/*
 * Opens the native image editor for a picture through ExecuteInMainThread, filling its start
 * options from the saved settings. It wires callbacks through which the editor asks to close,
 * print, save, upload, open in an outside app or take an extra screenshot. The handle the editor
 * returns is then used to send it the folder list that LoadFoldersCommand loads. Each callback
 * runs another command or reads settings, logs any exception instead of letting it reach the
 * editor, and returns a bool. On close, the editor's tool settings are saved back and its last
 * image is written to a local folder.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using Garsatra.AppSettings;
using Garsatra.Files;
using Garsatra.GoogleAnalytics;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Native;
using Garsatra.Native.Crop;
using Garsatra.Notifications;
using Garsatra.Properties;
using Garsatra.Server;
using Garsatra.Editor.View.Components;

namespace Garsatra.Commands
{
    public class EditorOpenCommand
        : MainCommand
    {
        BitmapSource picture;
        FileTitle title;
        AreaAdvising advising;
        /// <summary>
        /// Null when no project was given, and then passed to the editor as null.
        /// </summary>
        PrivitixReader project;

        /// <summary>
        /// A project read from a file, when given, brings the drawings and the undo history of the
        /// picture, which is then the project's own.
        /// </summary>
        public EditorOpenCommand(BitmapSource thePicture, FileTitle theTitle, AreaAdvising theAdvising, PrivitixReader theProject = null)
        {
            this.picture = thePicture;
            this.title = theTitle;
            this.advising = theAdvising;
            this.project = theProject;
        }

        /// <summary>
        /// ShowEditor catches its own exceptions, so the finished event is raised right after
        /// ExecuteInMainThread returns even when opening the editor failed.
        /// </summary>
        protected override void ImplementCommand()
        {
            MainCommand.ExecuteInMainThread(new MainThreadProcedure(ShowEditor));
            RaiseCommandFinished();
        }

        private void ShowEditor()
        {
            try
            {
                // Any language setting other than English opens the editor in Russian.
                EditorLanguage editorLanguage = SettingsManager.Instance.Language == (int)Language.LanguageManager.Language.English ? EditorLanguage.English : EditorLanguage.Russian;
				string externalEditorPath = GetPathOfExternalEditor();
				bool isClosingAfterUpload = SettingsManager.Instance.CheckCloseEditorAfterUpload;
				// Only format index 0 counts as PNG, and any other index passes false.
				bool isPNG = SettingsManager.Instance.FileFormatIndex == 0;

                EditorInputProperties inProp = new EditorInputProperties();
                inProp.shapeColor = SettingsManager.Instance.Editor_Color;
                inProp.hasShadow = SettingsManager.Instance.Editor_HasShadow;
                inProp.lineWidth = SettingsManager.Instance.Editor_Width;
                inProp.wholeImageShadow = SettingsManager.Instance.Editor_AddShadowToPicture;
                inProp.lastUsedTool = SettingsManager.Instance.LastUsedTool;
                inProp.forceAngle = SettingsManager.Instance.EditorForceAngle;

                // Each upload target counts as set when its host, or for S3 its bucket name, is
                // not null, empty or whitespace. For example, a host of "  " gives false.
                inProp.isSFTPset = !string.IsNullOrWhiteSpace(SettingsManager.Instance.SFTP_host);
                inProp.isFTPset = !string.IsNullOrWhiteSpace(SettingsManager.Instance.FTP_host);
                inProp.isWebDAVset = !string.IsNullOrWhiteSpace(SettingsManager.Instance.WebDAV_host);
                inProp.isAmazonS3set = !string.IsNullOrWhiteSpace(SettingsManager.Instance.S3_BucketName);

                // The editor calls back into these methods, and each one wraps its work in
                // try/catch so no exception goes back into the editor.
                Responders respond = new Responders();
                respond.onEditorClose = OnEditorClosed;
                respond.onPrintImage = OnPrintImage;
                respond.onOpenInExternalEditor = OnOpenExternal;
                respond.onSaveImage = OnSaveImage;
                respond.onUploadImage = OnUploadImage;
                respond.onEditorSecondScreenshot = OnAddScreenshot;

                // The returned int identifies this editor and is the handle that LoadAndSetFolders
                // later passes to SetGarsatraFolders.
                int editorHandle = Native.Editor.ShowEditor(
                    picture, 
                    externalEditorPath,
                    title.Name,
                    Resources.DroidSans_Bold,
                    Resources.DroidSansFallback,
                    editorLanguage, 
                    isClosingAfterUpload,
                    isPNG,
                    inProp,
                    respond, 
                    advising,
                    project);

				// Folders are requested only after ShowEditor returns, because the handle they are
				// sent to comes from it.
				LoadAndSetFolders(editorHandle);
			}
            catch(Exception exc)
            {
                // Any failure while reading settings or showing the editor is logged and shown as
                // a plain notification.
                Logger.Instance.WriteExceptionToLog("EditorOpenCommand", exc);
                NotificationManager.Instance.ShowSimpleText("Can't open the editor", 2, null);
            }

        }

        private string GetPathOfExternalEditor()
        {
            // Reads the app at SelectedAppToOpenEx in OpenWithApps. An index out of range or a
            // null list throws, which is logged and turns into null, and that null is passed to
            // the editor as the outside-app path.
            try
            {
                return SettingsManager.Instance.OpenWithApps[SettingsManager.Instance.SelectedAppToOpenEx].componentPath;
            }
            catch (Exception exc)
            {
                Logger.Instance.WriteExceptionToLog("EditorOpenCommand.GetIconOfExternalEditor", exc);
                return null;
            }
        }

		private void LoadAndSetFolders(int index)
		{
			try
			{
				LoadFoldersCommand loadFolders = new LoadFoldersCommand();
                // The handler is attached before Execute so that a finish raised during Execute is
                // not missed. Only LoadFoldersEnd arguments are used, and any other finished
                // arguments are ignored.
                loadFolders.CommandFinished += new EventHandler<CommandFinishedEventArgs>(delegate(object obj, CommandFinishedEventArgs ea)
                {
                    try
                    {
                        LoadFoldersEnd end = ea as LoadFoldersEnd;
                        if(end != null)
                        {
                            var lst = new System.Collections.Generic.List<Tuple<string, string>>();
                            // Each folder becomes an (id, display name) pair in list order, so an
                            // empty folder list sends an empty list.
                            foreach(Folder folder in end.folders)
                            {
                                Tuple<string, string> t = new Tuple<string, string>(folder.folderId, folder.displayName);
                                lst.Add(t);
                            }
                            // index is the handle captured from ShowEditor, so the list goes to
                            // the editor this command opened.
                            Native.Editor.SetGarsatraFolders(index, lst);
                        }
                    }
                    catch(Exception exc)
                    {
                        Logger.Instance.WriteExceptionToLog("EditorOpenCommand.LoadAndSetFolders", exc);
                    }
                });
				loadFolders.Execute();
			}
			catch(Exception exc)
			{
                Logger.Instance.WriteExceptionToLog("EditorOpenCommand.LoadAndSetFolders", exc);
			}
		}

        private void OnEditorClosed(EditorOutput output)
        {
            // Settings are saved before the image is stored. When the last image or title is null,
            // SaveLastImage throws ArgumentNullException, which is logged here after the settings
            // are already written.
            try
            {
                SettingsManager.Instance.Editor_HasShadow = output.hasShadow;
                SettingsManager.Instance.Editor_Width = output.lineWidth;
                SettingsManager.Instance.Editor_Color = output.shapeColor;
                SettingsManager.Instance.Editor_AddShadowToPicture = output.wholeImageShadow;
                SettingsManager.Instance.LastUsedTool = output.lastUsedTool;
                SettingsManager.Instance.Save();

				SaveLastImage(output.lastImage, output.imageTitle);
            }
            catch (Exception exc)
            {
                Logger.Instance.WriteExceptionToLog("OnEditorClosed", exc);
            }
        }

        private static void SaveLastImage(BitmapSource lastImage, string title)
        {
            // These null checks sit outside the try below, so they throw to the caller instead of
            // being logged in this method.
            if (lastImage == null)
			{
				throw new ArgumentNullException("lastImage");
			}
			if (title == null)
			{
				throw new ArgumentNullException("title");
			}
			try
			{
				// Writes to %LocalAppData%\Garsatra\LastScreenshot, making the folder when it is
				// missing.
				string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garsatra"), "LastScreenshot");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				// Both files keep fixed names, so each close replaces the previous title and
				// picture: the StreamWriter overwrites last.title, and FileMode.Create truncates
				// an existing last.png.
				string picturePath = Path.Combine(path, "last.png");
				using (StreamWriter streamWriter = new StreamWriter(Path.Combine(path, "last.title")))
				{
					streamWriter.WriteLine(title);
				}
				using (FileStream fileStream = new FileStream(picturePath, FileMode.Create))
				{
					// The picture is always encoded as PNG here, whatever the file format setting
					// is.
					PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
					pngBitmapEncoder.Frames.Add(BitmapFrame.Create(lastImage));
					pngBitmapEncoder.Save(fileStream);
				}
			}
			catch (Exception exc)
			{
                Logger.Instance.WriteExceptionToLog("SaveLastImage", exc);
			}
        }

        private bool OnPrintImage(BitmapSource image, string title)
        {
            try
            {
                // Printing is handed to PrintCommand, and the method returns false whether
                // printing ran or threw.
                PrintCommand cmd = new PrintCommand(image, title);
                cmd.Execute();
            }
            catch(Exception exc)
            {
                Logger.Instance.WriteExceptionToLog("OnPrintImage", exc);
            }

            return false;
        }

        private bool OnOpenExternal(string fname)
        {
            try
            {
                // When the file the editor names is missing, nothing is launched and false is
                // returned.
                if (!File.Exists(fname))
                {
                    Logger.Instance.WriteMessageToLog("OnOpenExternal", fname + " doesn't exist");
                    return false;
                }

				// Both the analytics label and the command template come from the app at
				// SelectedAppToOpen, a setting separate from the SelectedAppToOpenEx read when the
				// editor opens.
				GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("editor", "external_editor_button", SettingsManager.Instance.OpenWithApps[SettingsManager.Instance.SelectedAppToOpen].friendlyName);
				// The template's {0} is replaced by the file name. For example, "edit.exe {0}"
				// with pic.png gives "edit.exe pic.png".
				string toExecute = string.Format(SettingsManager.Instance.OpenWithApps[SettingsManager.Instance.SelectedAppToOpen].pathToExecute, fname);
                // This first pattern matches a command that is only an .exe path, bare or in
                // double quotes, with "exe" in any case, and that path is started with no
                // arguments.
                Regex regExpt = new Regex(@"^(?<name>.+\.(?i:exe))$|^\""(?<name>.+\.(?i:exe))\""$");
                Match m = regExpt.Match(toExecute);
                if (m.Success)
                {
                    System.Diagnostics.Process.Start(m.Groups["name"].Value.ToString());
                }
                else
                {
                    // This second pattern splits an .exe path from the arguments after a space.
                    // For example, "edit.exe pic.png" gives name edit.exe and args pic.png.
                    // Because .+ is greedy, the name runs to the last ".exe " that still leaves
                    // arguments after it.
                    regExpt = new Regex(@"^(?<name>.+\.(?i:exe)) (?<args>.+)$|^\""(?<name>.+\.(?i:exe))\"" (?<args>.+)$");
                    m = regExpt.Match(toExecute);
                    if (m.Success)
                    {
                        string name = m.Groups["name"].Value.ToString();
                        string args = m.Groups["args"].Value.ToString();
                        System.Diagnostics.Process.Start(name, args);
                    }
                    else
                    {
                        // A command that matches neither pattern, such as one with no .exe in it,
                        // is passed whole to Process.Start.
                        System.Diagnostics.Process.Start(toExecute);
                    }
                }
				return true;
            }
            catch (Exception exc)
            {
                Logger.Instance.WriteExceptionToLog("OnOpenExternal", exc);
                return false;
            }
        }

        private bool OnSaveImage(BitmapSource image, string title)
        {
            try
            {
                // The title is paired with the current time. After SaveCommand runs, the editor
                // gets back the close-after-upload setting, and any exception gives false.
                FileTitle file = new FileTitle(title, DateTime.Now);
                SaveCommand cmd = new SaveCommand(image, file, true);
                cmd.Execute();

                return SettingsManager.Instance.CheckCloseEditorAfterUpload;
            }
            catch (Exception exc)
            {
                Logger.Instance.WriteExceptionToLog("OnSaveImage", exc);
            }

            return false;
        }

        private bool OnUploadImage(BitmapSource image, string title, UploadInfo info)
        {
            try
            {
                // A null image is logged and refused with false before any uploader is built.
                if (image == null)
                {
                    Logger.Instance.WriteMessageToLog("OnUploadImage", "(X) passed image is null");
                    return false;
                }

                Uploader uploader = null;
                string folderId = null;
                // Garsatra and GarsatraFolder both use ToGarsatraUploader, but only GarsatraFolder
                // passes a folder id. A target outside these cases leaves uploader null, and that
                // null is passed on to UploadCommand as is.
                switch (info.target)
                {
                    case UploadTarget.FTP:
                        uploader = new FTPUploader();
                        break;
                    case UploadTarget.Garsatra:
                        uploader = new ToGarsatraUploader();
                        break;
                    case UploadTarget.GarsatraFolder:
                        uploader = new ToGarsatraUploader();
                        folderId = info.folderId;
                        break;
                    case UploadTarget.S3:
                        uploader = new S3Uploader();
                        break;
                    case UploadTarget.SFTP:
                        uploader = new SFTPUploader();
                        break;
                    case UploadTarget.WebDav:
                        uploader = new WebDAVUploader();
                        break;
                }

                FileTitle file = new FileTitle(title, DateTime.Now);
                UploadCommand cmd = new UploadCommand(image, file, true, folderId, info.shareUrl, uploader);
                cmd.Execute();

                // As with saving, the editor gets back the close-after-upload setting once the
                // upload command has run.
                return SettingsManager.Instance.CheckCloseEditorAfterUpload;
            }
            catch(Exception exc)
            {
                Logger.Instance.WriteExceptionToLog("OnUploadImage", exc);
            }

            return false;
        }

        /// <summary>
        /// Add screenshot
        /// </summary>
        private bool OnAddScreenshot(int index)
        {
            // Starts a crop for an extra screenshot, taking the hint, magnifier and window outline
            // options from the settings. A return of true means the crop began, not that a picture
            // was taken.
            try
            {
                CropProperties cropTooltipParams = new CropProperties();
                cropTooltipParams.isHintVisible = SettingsManager.Instance.Settings_CheckCropShowHint;
                cropTooltipParams.isMagnifierVisible = SettingsManager.Instance.Settings_CheckCropShowMagnifier;
                cropTooltipParams.doHighlightWindows = SettingsManager.Instance.Settings_CheckCropOutline;

                CropResultReceiver receiver = delegate(CropResult cropResult)
                {
                    try
                    {
                        // A cancelled crop adds nothing, and any other result sends its bitmap to
                        // the editor at index.
                        if (cropResult.result != CropResultType.CANCELLED_BY_USER)
                        {
                            Native.Editor.SetAdditionalImage(index, cropResult.bitmap);
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.Instance.WriteExceptionToLog("EditorOpenCommand.OnAddScreeshot", exc);
                    }

                    // This step sits in its own try so the editor is shown again after the crop
                    // even when the user cancelled or adding the image failed.
                    try
                    {
						Native.Editor.ShowEditorAfterCrop(index);
                    }
                    catch (Exception exc)
                    {
                        Logger.Instance.WriteExceptionToLog("EditorOpenCommand.OnAddScreeshot", exc);
                    }
                };

                string statusHint = LanguageManager.Instance.Crop_MagnifierHint;
                CropManager.StartCrop(receiver,cropTooltipParams, statusHint, false);

                return true;
            }
            catch (Exception exc)
            {
                // If the crop cannot start, a failure notification is shown, the error is logged
                // and false is returned.
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailScreenshot, 5, null);
                Logger.Instance.WriteExceptionToLog("EditorOpenCommand.OnAddScreenshot", exc);
            }
            return false;
        }
    }
}
