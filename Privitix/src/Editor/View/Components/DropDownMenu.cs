using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Garsatra.Editor.View.Components
{
    /// <summary>
    /// A list of items dropped over the editor's picture. Show opens it fully bright; once the
    /// pointer has been over it and leaves, it fades out and closes, unless Bright stops the fade.
    /// </summary>
    public class DropDownMenu : Border
    {
        protected bool CanBeShown;
        protected Panel stack;
        protected bool wasOverIt;
        protected DispatcherTimer animationTimer;

        public DropDownMenu()
        {
            stack = new StackPanel();
            Child = stack;
            Background = new SolidColorBrush(Color.FromArgb(230, 40, 40, 40));
            Padding = new Thickness(0, 3, 0, 3);
            Visibility = Visibility.Collapsed;
            SetCornerRadius(new CornerRadius(3));
            // Ten ticks of 30 ms fade the menu from full to nothing.
            animationTimer = new DispatcherTimer();
            animationTimer.Interval = TimeSpan.FromMilliseconds(30);
            animationTimer.Tick += Handle_AnimationTick;
        }

        public virtual void SetCornerRadius(CornerRadius radius)
        {
            CornerRadius = radius;
        }

        public bool IsShown
        {
            get { return Visibility == Visibility.Visible; }
        }

        public void Show()
        {
            if (CanBeShown)
            {
                wasOverIt = false;
                Bright();
                Visibility = Visibility.Visible;
            }
        }

        public void Hide()
        {
            animationTimer.Stop();
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Stops a fade under way and shows the menu fully again.
        /// </summary>
        public void Bright()
        {
            animationTimer.Stop();
            Opacity = 1;
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Records that the pointer has entered, so leaving starts the closing animation only
            // after the menu has been hovered.
            wasOverIt = true;
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Bright();
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            if (wasOverIt)
            {
                animationTimer.Start();
            }
        }

        private void Handle_AnimationTick(object sender, EventArgs e)
        {
            Opacity -= 0.1;
            if (Opacity <= 0.05)
            {
                Hide();
            }
        }
    }
}
