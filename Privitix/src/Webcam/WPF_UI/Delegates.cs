using Garsatra.Files;

namespace Garsatra.Webcam.WPF_UI
{
    /// <summary>
    /// An event of the webcam dialog that carries nothing.
    /// </summary>
    public delegate void SimpleEvent();

    /// <summary>
    /// The picture was accepted under this title.
    /// </summary>
    public delegate void TitleDelegate(FileTitle title);

    /// <summary>
    /// Work that WPFSafeInvoker runs on the dialog's thread.
    /// </summary>
    public delegate void InvokeMethod();

    /// <summary>
    /// The accepted picture and its title.
    /// </summary>
    public delegate void PictureEvent(MImage image, FileTitle title);
}
