using Garsatra.Webcam;

namespace Garsatra.CommonContextMenu
{
    /// <summary>
    /// Tray "Webcam": opens the webcam snapshot dialog, or brings it to the front.
    /// </summary>
    public class WebcamCommand : TrayCommand
    {
        protected override void Run(object parameter)
        {
            WebCameraManager.Instance.Start();
        }
    }
}
