using System.Windows.Controls;

namespace Garsatra.Webcam.WPF_UI.Components
{
    /// <summary>
    /// The foreground picture of an ImageButton.
    /// </summary>
    public class Bitmap : Image
    {
    }
}
