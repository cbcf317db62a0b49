using Garsatra.Streaming;

namespace Garsatra.CommonContextMenu
{
    /// <summary>
    /// Tray "Record desktop": opens the screen recording window.
    /// </summary>
    public class ScreencastCommand
    {
        public void Execute(object parameter)
        {
            StreamingManager.Instance.ShowStreamWindow();
        }
    }
}
