/*
 * Provides a 20 by 20 image button that raises ButtonHovered on mouse enter, ButtonLeft on mouse
 * leave, and Click on a left press followed by a release. The canClick flag links the press and
 * release handlers: a press sets it, and both leaving and every release clear it. As a result, a
 * press whose pointer leaves before release never fires Click. The picture is supplied from
 * outside through the write-only Source property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Garsatra.Editor.View.Buttons
{
    public class ExternalEditorButton : Grid
    {
        #region Events

        public delegate void ButtonEvent();

        public event ButtonEvent ButtonHovered;
        private void OnButtonHovered()
        {
            if (ButtonHovered != null)
                ButtonHovered();
        }

        public event ButtonEvent ButtonLeft;
        private void OnButtonLeft()
        {
            if (ButtonLeft != null)
                ButtonLeft();
        }

        public event ButtonEvent Click;
        private void OnClick()
        {
            if (Click != null)
                Click();
        }

        #endregion

        private Image image;

        public ExternalEditorButton()
        {
            image = new Image
            {
                VerticalAlignment = VerticalAlignment.Center,

            };
            // The image keeps its default stretch and is scaled into the 20 by 20 area, so
            // high-quality scaling is requested for it.
            RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
            Children.Add(image);

            Width = 20;
            Height = 20;
            VerticalAlignment = VerticalAlignment.Center;

            // An almost transparent brush (alpha 1) instead of no background makes the whole 20 by
            // 20 area hit-testable, so mouse events also arrive over blank parts, not only over
            // the image's pixels.
            Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
        }


        public ImageSource Source
        {
            set { image.Source = value; }
        }

        #region Method Overrides

        #region Mouse Events

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            OnButtonHovered();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            OnButtonLeft();
            canClick = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Moves are marked handled so they stop bubbling to parent elements while the pointer
            // is over the button.
            e.Handled = true;
        }


        private bool canClick;
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            canClick = true;
            // The press is marked handled so ancestors do not react to it; only the flag changes
            // here.
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (canClick)
                OnClick();
            // Cleared after every release, so a later release without a fresh press on this button
            // does nothing.
            canClick = false;
        }

        #endregion

        #endregion

    }
}
