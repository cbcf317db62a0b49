namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Capture full screen": the same shot as its hotkey.
	/// </summary>
	public class FullCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			ApplicationManager.ActionFullscreen_Key();
		}
	}
}
