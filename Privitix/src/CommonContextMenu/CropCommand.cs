namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Capture screen area": the same shot as its hotkey.
	/// </summary>
	public class CropCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			new Commands.ProcessBitmapDecorator(new Commands.CropShotCommand(false)).Execute();
		}
	}
}
