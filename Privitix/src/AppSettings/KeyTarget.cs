namespace Garsatra.AppSettings {
    /// <summary> Target to which allocated key refers to. </summary>
    internal enum KeyTarget {
        /// <summary>
        /// Action a configured key triggers. The order defines the numeric values.
        /// </summary>
        Cropped, Fullscreen, CroppedNUpload, Full10, Dropzone, OpenEditor, MFG, FrozenCropped
    }
}
