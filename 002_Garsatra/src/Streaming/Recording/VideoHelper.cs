namespace Garsatra.Native
{
    /// <summary>
    /// Tells whether this machine can record the screen.
    /// </summary>
    public static class VideoHelper
    {
        /// <summary>
        /// True when the recorder that the recording window uses can be set up. The components
        /// checked by Streaming.Recording.RecordingChecker belong to the older DirectShow recorder.
        /// </summary>
        public static bool CanRecordVideo()
        {
            using (var facade = new RecordingFacade())
            {
                return facade.Init();
            }
        }
    }
}
