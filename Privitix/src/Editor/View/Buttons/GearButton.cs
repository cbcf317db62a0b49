/*
 * Provides a clickable gear image that raises ButtonHovered, ButtonLeft and Click. A left press
 * sets canClick, and both mouse leave and every release clear it, so Click fires only when a
 * release follows a press with no leave in between. The image is drawn at its natural size from a
 * fixed resource. Brighten and Darken swap it between a hover picture and the normal one, but
 * nothing in the class calls them, so callers decide when.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garsatra.Editor.View.Buttons
{
    public class GearButton : Grid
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
        
        public GearButton()
        {
            image = new Image
                        {
                            Source = new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Specific/gear.png")),
                            Stretch = Stretch.None,
                            VerticalAlignment = VerticalAlignment.Center, 
                        };
            Children.Add(image);



            // The alpha-1 brush makes the whole grid hit-testable, so enter, leave and clicks
            // register over transparent pixels of the gear as well.
            Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));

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
            // Leaving cancels a pending press, so releasing after moving out and back in does not
            // click.
            canClick = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            e.Handled = true;
        }


        private bool canClick;
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            canClick = true;
            // Marked handled so parent elements do not also act on this press.
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (canClick)
                OnClick();
            canClick = false;
        }

        #endregion




        #endregion


        public void Brighten()
        {
            // Each call creates a new BitmapImage from the hover resource; Darken restores the
            // same resource the constructor loads.
            image.Source = new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Specific/gearHover.png"));

                    
        }
        public void Darken()
        {
            image.Source = new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Specific/gear.png"));


        }


    }
}
