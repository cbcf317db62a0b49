using System;
using System.Windows;
using Garsatra.Native;

namespace Garsatra.Streaming
{
    /// <summary>
    /// Opens the screen recording window on the main thread; while one is open, it is brought to
    /// the front instead.
    /// </summary>
    public class StreamingManager
    {
        public static readonly StreamingManager Instance = new StreamingManager();

        private Window window;

        public void ShowStreamWindow()
        {
            ApplicationManager.instance.Window.Dispatcher.Invoke(new Action(() =>
            {
                if (window != null)
                {
                    window.Activate();
                    return;
                }
                window = new UIManager().ShowWindow();
                window.Closed += (sender, e) => window = null;
            }));
        }
    }
}
