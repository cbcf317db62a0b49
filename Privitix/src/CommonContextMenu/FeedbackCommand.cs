namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// Tray "Feedback": the settings window on its feedback page.
	/// </summary>
	public class FeedbackCommand : TrayCommand
	{
		protected override void Run(object parameter)
		{
			WindowsManager.ShowFeedbackWindow();
		}
	}
}
