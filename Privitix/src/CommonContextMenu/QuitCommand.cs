namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Exit": ends the program.
	/// </summary>
	public class QuitCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			ApplicationManager.instance.ActionExit();
		}
	}
}
