/*
 * Supplies three packed resource images (blue, blueHovered, bluePress) to ImageButton's
 * constructor, making a button with fixed blue artwork.
 */
using System;

namespace Garsatra.Webcam.WPF_UI.Components
{
    public class BlueButton : ImageButton
    {
        public BlueButton() : base( new Uri("pack://application:,,,/Privitix;component/Webcam/WPF_UI/Resources/blue.png"), 
                                    new Uri("pack://application:,,,/Privitix;component/Webcam/WPF_UI/Resources/blueHovered.png"), 
                                    new Uri("pack://application:,,,/Privitix;component/Webcam/WPF_UI/Resources/bluePress.png") )
        {   
        }
    }
}
