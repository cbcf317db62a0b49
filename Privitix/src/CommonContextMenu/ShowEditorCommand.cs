namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Open latest image", as its hotkey.
	/// </summary>
	public class ShowEditorCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			ApplicationManager.instance.ActionShowGarsatraEditor_Key();
		}
	}
}
