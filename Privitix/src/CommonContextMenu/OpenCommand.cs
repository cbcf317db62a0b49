using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Garsatra.Files;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Native;
using Garsatra.Notifications;

namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Open image...": a picture chosen from disk opens in the editor under its file name.
	/// </summary>
	public class OpenCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			var dialog = new OpenFileDialog();
			dialog.Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff";
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			try
			{
				var picture = new BitmapImage();
				picture.BeginInit();
				// OnLoad reads the whole file now, so it is not held open.
				picture.CacheOption = BitmapCacheOption.OnLoad;
				picture.UriSource = new Uri(dialog.FileName);
				picture.EndInit();
				picture.Freeze();
				new Commands.EditorOpenCommand(picture, new FileTitle(Path.GetFileNameWithoutExtension(dialog.FileName), DateTime.UtcNow), new AreaAdvising()).Execute();
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("OpenCommand", ex);
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Text(Phrases.Notify_FailOpen));
			}
		}
	}
}
