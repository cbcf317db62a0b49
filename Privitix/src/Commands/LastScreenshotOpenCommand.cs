using System;
using System.IO;
using System.Windows.Media.Imaging;
using Garsatra.Files;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Native;
using Garsatra.Notifications;

namespace Garsatra.Commands
{
	/// <summary>
	/// Opens the editor again on the picture it last closed with: the project last.privitix, with
	/// its drawings and undo history, or, when that does not read, last.png and last.title in the
	/// LastScreenshot folder, as EditorOpenCommand writes them. Without them, a notice says so.
	/// </summary>
	public class LastScreenshotOpenCommand : MainCommand
	{
		protected override void ImplementCommand()
		{
			try
			{
				string folder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garsatra"), "LastScreenshot");
				string projectPath = Path.Combine(folder, "last.privitix");
				EditorOpenCommand command = null;
				if (File.Exists(projectPath))
				{
					try
					{
						// The project holds the picture without its drawings, which the editor
						// reads from it again.
						PrivitixReader project = new PrivitixReader(projectPath);
						command = new EditorOpenCommand(project.GetBitmapSource(), new FileTitle(project.GetTitle(), File.GetLastWriteTime(projectPath)), new AreaAdvising(), project);
					}
					catch (Exception ex)
					{
						Logger.Instance.WriteExceptionToLog("LastScreenshotOpenCommand.ImplementCommand", ex);
					}
				}

				if (command == null)
				{
					string picturePath = Path.Combine(folder, "last.png");
					BitmapSource picture;
					// Read whole, so that the editor's next close can write the file again.
					using (FileStream stream = File.OpenRead(picturePath))
					{
						picture = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
					}
					string title = File.ReadAllText(Path.Combine(folder, "last.title")).TrimEnd('\r', '\n');

					command = new EditorOpenCommand(picture, new FileTitle(title, File.GetLastWriteTime(picturePath)), new AreaAdvising());
				}
				command.Execute();
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("LastScreenshotOpenCommand.ImplementCommand", ex);
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Text(Phrases.Notify_FailShowGarsatra));
			}
		}
	}
}
