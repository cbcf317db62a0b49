/*
 * ImageButton preset with the dark normal, hovered and pressed backgrounds from the application's
 * pack resources; only the foreground icon remains to be set.
 */
namespace Garsatra.Webcam.WPF_UI.Components
{
    using System;
    public class GrayButton : ImageButton
    {
        public GrayButton()
            : base(new Uri("pack://application:,,,/Privitix;component/Webcam/WPF_UI/Resources/dark.png"),
                   new Uri("pack://application:,,,/Privitix;component/Webcam/WPF_UI/Resources/darkHovered.png"),
                   new Uri("pack://application:,,,/Privitix;component/Webcam/WPF_UI/Resources/darkPressed.png"))
        {
        }
    }
}
