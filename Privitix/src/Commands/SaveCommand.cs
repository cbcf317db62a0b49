/*
 * Saves a picture to a file, first by automatic save to the default folder when that setting is
 * on, otherwise or on failure through a save dialog. DoSave returns whether saving succeeded and
 * records analytics on success, and ImplementCommand reports the result in SaveCommandEventArgs. A
 * confirmed dialog also stores the last directory and filter in the settings.
 */
using System;
using System.Windows.Media.Imaging;
using Garsatra.Analytics;
using Garsatra.AppSettings;
using Garsatra.Files;
using Garsatra.Logs;
using Microsoft.Win32;
using Forms = System.Windows.Forms;
using System.IO;

namespace Garsatra.Commands
{
	public class SaveCommand : MainCommand
	{
		private BitmapSource picture;
		private FileTitle title;
		private string fileName;
		protected Boolean fromEditor;

		public SaveCommand(BitmapSource thePicture, FileTitle theTitle, Boolean fromEditorIndicator)
		{
			picture = thePicture;
			title = theTitle;
			fromEditor = fromEditorIndicator;
		}

		protected override void ImplementCommand()
		{
			Boolean result = DoSave();
			RaiseCommandFinished(new SaveCommandEventArgs(result));
		}

		protected Boolean DoSave()
		{
			fileName = title.ToFileName();
			Boolean isSuccessful = false;
			Boolean canContinue = true;

			if (SettingsManager.Instance.CheckAlwaysSaveToFolder)
			{
				isSuccessful = SaveInDefaultFolder();
			}
			Boolean savedByDefault = isSuccessful;

			// The dialog is shown again after each failed save until a save succeeds, the user
			// cancels (canContinue false) or an exception stops the loop.
			while (!isSuccessful && canContinue)
			{
				try
				{
					isSuccessful = SaveInDialog(out canContinue);
				}
				catch (Exception exception)
				{
					canContinue = false;
					Logger.Instance.WriteExceptionToLog("SaveCommand.DoSave", exception);
				}
			}

			if (isSuccessful)
				AnalyticsCollector.ImageSavedInFile("SaveCommand.DoSave", savedByDefault, fromEditor);
			return isSuccessful;
		}

		private Boolean SaveInDefaultFolder()
		{
			return AutoSaveFile.SaveFile(picture, fileName, fromEditor);
		}

		private Boolean SaveInDialog(out Boolean canContinue)
		{
			string selectedPath;
			int selectedIndex;

            canContinue = ShowSaveDialog(fileName, out selectedPath, out selectedIndex);

			if (canContinue)
			{
                FileSaver saver;
                // Filter index 2 is the JPEG entry of the 1-based filter list, so "shot.png" saved
                // with that filter still uses the JPEG saver; otherwise the extension decides.
                if (selectedPath.ToLower().EndsWith(".jpg") || selectedPath.ToLower().EndsWith(".jpeg") || selectedIndex == 2)
                {
                    saver = new JPGfileSaver();
                } else saver = new PNGfileSaver();
                return saver.Save(picture, selectedPath, fromEditor);
			}
			return false;
		}

        private Boolean ShowSaveDialog(string fname, out string path, out int index)
        {
            Boolean result = false;
            path = "";
            // On cancel the caller gets an empty path and index 1, and the returned false stops
            // the save loop.
            index = 1;

            var dialog = new Forms.SaveFileDialog();
            dialog.SupportMultiDottedExtensions = true;
            dialog.Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg";
            // SaveFileDialog filter indices start at 1, so FileFormatIndex 0 selects PNG and 1
            // selects JPEG.
            dialog.FilterIndex = SettingsManager.Instance.FileFormatIndex + 1;
            dialog.FileName = fname;
            if (dialog.ShowDialog() == Forms.DialogResult.OK)
            {
                path = dialog.FileName;
                result = true;
                index = dialog.FilterIndex;
                SettingsManager.Instance.LastSaveDir = Path.GetDirectoryName(path);
                SettingsManager.Instance.LastSaveFilter = dialog.FilterIndex;
                SettingsManager.Instance.Save();
            }
            return result;
        }
	}

	class SaveCommandEventArgs : CommandFinishedEventArgs
	{
		public Boolean isSaved;

		public SaveCommandEventArgs(Boolean succeeded)
		{
			isSaved = succeeded;
		}
	}
}
