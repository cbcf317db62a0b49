/*
 * Text box that paints its own background from three images (a 6-pixel left cap, a stretched
 * middle and a 6-pixel right cap, 27 pixels tall) with its normal border hidden, and that stops
 * mouse-move events from going further.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System;

namespace Garsatra.Editor.View.Components
{
    public class TitleText : TextBox
    {
        /// <summary>
        /// The images are loaded once for the type and shared by every instance.
        /// </summary>
        static TitleText()
        {
            left = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Images/inputNameLeft.png"));
            right = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Images/inputNameRight.png"));
            center = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Images/inputNameCenter.png"));
            leftRect = new Rect(0, 0, 6, 27);
        }

        public TitleText()
        {
            Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
            BorderBrush = Brushes.Transparent;
            BorderThickness = new Thickness(0);
            Height = 27;
            Foreground = new SolidColorBrush(Color.FromArgb(255, 148, 148, 148));
            TextAlignment = TextAlignment.Center;
        }

        static ImageSource left;
        static ImageSource right;
        static ImageSource center;
        static Rect leftRect;

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            try
            {
                // Example: ActualWidth 100 gives a middle 88 wide starting at 6 and a right cap at
                // 94. Below 12 pixels the width is negative, Rect throws, and the catch skips the
                // drawing.
                var w = this.ActualWidth - 12;
                var centerRect = new Rect(6, 0, w, 27);
                var rightRect = new Rect(w + 6, 0, 6, 27);

                drawingContext.DrawImage(left, leftRect);
                drawingContext.DrawImage(center, centerRect);
                drawingContext.DrawImage(right, rightRect);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Marking the event handled stops it bubbling to ancestors, such as the window's own
            // mouse-move handlers.
            e.Handled = true;
        }
    }
}
