/*
 * Countdown control for the webcam dialog: Start looks up the resource "animation" from root and
 * begins it, skipping it when that resource is not a Storyboard.
 */
namespace Garsatra.Webcam.WPF_UI.Components
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    public partial class CountdownTimerForWebcam : UserControl
    {
        public CountdownTimerForWebcam()
        {
            InitializeComponent();
        }

        public void Start()
        {
            var sb = root.FindResource("animation") as Storyboard;
            if (sb != null)
            {
                sb.Begin();
            }
        }
    }
}
