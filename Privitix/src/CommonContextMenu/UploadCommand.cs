using System.Windows.Forms;

namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Upload file...": a file chosen from disk goes to the upload destination set in the
	/// settings.
	/// </summary>
	public class UploadCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			var dialog = new OpenFileDialog();
			if (dialog.ShowDialog() == DialogResult.OK)
				new Commands.FileUploadCommand(dialog.FileName, null, null, false).Execute();
		}
	}
}
