namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Settings".
	/// </summary>
	public class SettingsCommand : TrayCommand
	{
		/// <summary>
		/// Chosen from the tray menu.
		/// </summary>
		protected override void Run(object parameter)
		{
			WindowsManager.ShowSettingsWindow();
		}
	}
}
