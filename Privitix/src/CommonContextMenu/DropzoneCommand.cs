namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Show/Hide file drop zone", as its hotkey.
	/// </summary>
	public class DropzoneCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			ApplicationManager.instance.ActionShowHideDropZone_Key();
		}
	}
}
