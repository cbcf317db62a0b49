/*
 * Decorates a shot command. Once the wrapped shot finishes, the picture is copied to the clipboard
 * and then handled according to the IndexAfterScreenshot setting: saved, uploaded, opened in an
 * external editor or opened in the built-in editor. For the external editor, the arguments are
 * kept so that a failed run reopens the picture in the built-in editor.
 */
using Garsatra.AppSettings;
using Garsatra.SystemTools;

namespace Garsatra.Commands {
	public class ProcessBitmapDecorator : ScreenshotDecorator {
		private ScreenshotFinishedEventArgs savedArgs;

		public ProcessBitmapDecorator(ShotCommand command) : base(command) { }

		protected override void HandleShotFinished(object sender, CommandFinishedEventArgs e) {
			ScreenshotFinishedEventArgs screenArgs = e as ScreenshotFinishedEventArgs;
			// The clipboard copy runs for every setting, but its result only matters for setting
			// 3. There, success ends handling, while a failed copy falls through to the final else
			// and opens the built-in editor.
			bool result = screenArgs != null && ClipboardHelper.SetImage(screenArgs.Picture);
			if (screenArgs != null) {
				if (SettingsManager.Instance.IndexAfterScreenshot == 1) {
					SaveCommand saveCommand = new SaveCommand(screenArgs.Picture, screenArgs.Title, false);
					saveCommand.Execute();
				} else if (SettingsManager.Instance.IndexAfterScreenshot == 2) {
					UploadCommand uploadCommand = new UploadCommand(screenArgs.Picture, screenArgs.Title, false);
					uploadCommand.Execute();
				} else if ((SettingsManager.Instance.IndexAfterScreenshot == 3) && (result))
					return;
				  else if (SettingsManager.Instance.IndexAfterScreenshot == 4) {
				      try {
				          savedArgs = screenArgs;
				          RunInExternalEditorCommand command = new RunInExternalEditorCommand(screenArgs.Picture, screenArgs.Title, SettingsManager.Instance.OpenWithApps[SettingsManager.Instance.SelectedAppToOpen].pathToExecute);
                          command.CommandFinished += command_CommandFinished;
                          command.Execute();
                      } catch {
				          EditorOpenCommand editorOpenCommand = new EditorOpenCommand(screenArgs.Picture, screenArgs.Title, screenArgs.AreaAdvising);
                          editorOpenCommand.Execute();
                      }
				} else {
					EditorOpenCommand editorOpenCommand = new EditorOpenCommand(screenArgs.Picture, screenArgs.Title, screenArgs.AreaAdvising);
					editorOpenCommand.Execute();
				}
			}
		}

		void command_CommandFinished(object sender, CommandFinishedEventArgs e) {
			ExternalRunEventArgs extArgs = e as ExternalRunEventArgs;
			// Only an explicit failed-run report reopens the picture, and the built-in editor gets
			// a fresh area advising.
			if ((extArgs != null) && (!extArgs.isSuccessfulRun))
			{
                try {
                    Garsatra.Native.AreaAdvising adv = new Native.AreaAdvising();
                    EditorOpenCommand editorOpenCommand = new EditorOpenCommand(savedArgs.Picture, savedArgs.Title, adv);
                    editorOpenCommand.Execute();
                } catch { }
			}
		}
	}	
}
