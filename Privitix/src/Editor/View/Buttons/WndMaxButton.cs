/*
 * Fixed 24 by 20 window button with two image pairs, the btnMax pair and the btnWindow pair, each
 * with a normal and a hovered version. Enter and leave pick the hovered or normal image from the
 * current pair. WindowMaximized and WindowRestored switch pairs while keeping the hover look.
 * Window state reaches the button only through those two methods.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garsatra.Editor.View.Buttons
{
    public class WndMaxButton : BaseButton
    {
        private ImageBrush normalMaxBrush;
        private ImageBrush hoveredMaxBrush;

        private ImageBrush normalWindowBrush;
        private ImageBrush hoveredWindowBrush;

        /// <summary>
        /// Tracked so that a pair switch while the pointer is over the button still shows the
        /// hovered image.
        /// </summary>
        private bool isHovered = false;
        /// <summary>
        /// True shows the btnMax images. WindowMaximized sets it to false to show the btnWindow
        /// images, and WindowRestored sets it back.
        /// </summary>
        private bool isMaximize = true;
        public WndMaxButton()
            : base()
        {
            this.Width = 24;
            this.Height = 20;

            normalMaxBrush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Windows/btnMaxNormal.png")));
            hoveredMaxBrush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Windows/btnMaxActive.png")));

            normalWindowBrush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Windows/btnWindowNormal.png")));
            hoveredWindowBrush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Windows/btnWindowActive.png")));

            this.Background = normalMaxBrush;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            isHovered = true;
            this.Background = isMaximize ? hoveredMaxBrush : hoveredWindowBrush;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            isHovered = false;
            this.Background = isMaximize ? normalMaxBrush : normalWindowBrush;
        }

        public void WindowMaximized()
        {
            isMaximize = false;
            this.Background = isHovered ? hoveredWindowBrush : normalWindowBrush;
        }

        public void WindowRestored()
        {
            isMaximize = true;
            this.Background = isHovered ? hoveredMaxBrush : normalMaxBrush;
        }
    }
}
