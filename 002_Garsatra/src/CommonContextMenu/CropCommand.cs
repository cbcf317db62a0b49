namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Capture screen area": the same shot as its hotkey.
	/// </summary>
	public class CropCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			ApplicationManager.ActionCrop_Key();
		}
	}
}
