using Garsatra.Streaming;

namespace Garsatra.CommonContextMenu
{
    /// <summary>
    /// Tray "Record desktop": opens the screen recording window.
    /// </summary>
    public class ScreencastCommand : TrayCommand
    {
        protected override void Run(object parameter)
        {
            StreamingManager.Instance.ShowStreamWindow();
        }
    }
}
