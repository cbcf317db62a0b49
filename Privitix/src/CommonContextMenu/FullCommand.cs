namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Capture full screen": the same shot as its hotkey.
	/// </summary>
	public class FullCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			new Commands.ProcessBitmapDecorator(new Commands.FullShotCommand()).Execute();
		}
	}
}
