namespace Garsatra.Webcam.States
{
    using System;
    using System.IO;

    /// <summary>
    /// Shows the captured still. StartShooting only brings the UI to the front.
    /// </summary>
    class PictureReadyState : IWebcamState
    {
        private WebCameraManager context;

        public PictureReadyState(WebCameraManager theContext)
        {
            context = theContext;
        }

        public void Enter()
        {
            context.ui.SetStillPicture(TemporaryWebcamImagePath);
        }

        /// <summary>
        /// Returns the path under LocalApplicationData\Garsatra\Temp and creates the folder when it
        /// is missing. If any step throws, it falls back to a bare file name, which resolves
        /// against the current directory.
        /// </summary>
        private string TemporaryWebcamImagePath 
        {
            get
            {
                var tmp = "webctmp.bmp";
                try
                {
                    var tempPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garsatra"), "Temp");
                    if (!Directory.Exists(tempPath))
                    {
                        Directory.CreateDirectory(tempPath);
                    }
                    tmp = Path.Combine(tempPath, "webctmp.bmp");
                }
                catch
                {
                    tmp = "webctmp.bmp";
                }
                return tmp;
            }
        }

        public void Exit()
        {
        }

        public void StartShooting()
        {
            context.ui.Activate();
        }
    }
}
