using System;

namespace Garsatra.Native
{
    /// <summary>
    /// Tells whether this machine can record the screen.
    /// </summary>
    public static class VideoHelper
    {
        /// <summary>
        /// True when the recorder that the recording window uses, a Windows COM component, can be
        /// set up. (Streaming.Recording.RecordingChecker checks the components of the older
        /// DirectShow recorder instead.)
        /// </summary>
        public static bool CanRecordVideo()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            using (var facade = new RecordingFacade())
            {
                return facade.Init();
            }
        }
    }
}
