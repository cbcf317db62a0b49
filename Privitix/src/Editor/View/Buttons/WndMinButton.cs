/*
 * Fixed 25 by 20 window button that shows one image normally and another while hovered, both
 * loaded once in the constructor. Clicks arrive through BaseButton's OnClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garsatra.Editor.View.Buttons
{
    public class WndMinButton : BaseButton
    {
        private ImageBrush normalBrush;
        private ImageBrush hoveredBrush;

        public WndMinButton() : base() 
        {
            this.Width = 25;
            this.Height = 20;

            normalBrush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Windows/btnMinNormal.png")));
            hoveredBrush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Windows/btnMinActive.png")));

            this.Background = normalBrush;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Leaving the button swaps back to the normal image.
            this.Background = hoveredBrush;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.Background = normalBrush;
        }
    }
}
