/*
 * Adds a foreground icon to the three-state button: a Bitmap child on the canvas whose source
 * comes from the ButtonImage dependency property. Each time that property changes, the icon is
 * centred over the normal background. The button's size is fixed to the normal background's rect.
 */
namespace Garsatra.Webcam.WPF_UI.Components
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using Garsatra.Measure;

    public class ImageButton : ButtonWithThreeStates
    {
        protected Bitmap buttonImage;

        public static readonly DependencyProperty ButtonImageProperty =
            DependencyProperty.Register(
            "ButtonImage",
            typeof(Uri),
            typeof(ImageButton),
            new PropertyMetadata(Handle_ImageChanged));

        /// <summary>
        /// Only this constructor turns on SnapsToDevicePixels. If the base constructor swallowed an
        /// error, normalRect is still an empty Rect and the button gets zero size.
        /// </summary>
        public ImageButton(Uri normal)
            : base(normal)
        {
            this.SnapsToDevicePixels = true;
            this.SetSize();
            this.CreateImage();
        }

        public ImageButton(Uri normal, Uri hovered, Uri pressed)
            : base(normal, hovered, pressed)
        {
            this.SetSize();
            this.CreateImage();
        }

        private void SetSize()
        {
            this.Width = this.normalRect.Width;
            this.Height = this.normalRect.Height;
        }

        /// <summary>
        /// Must run before ButtonImage is set, because Handle_ImageChanged writes to buttonImage.
        /// </summary>
        private void CreateImage()
        {
            this.buttonImage = new Bitmap();
            this.Children.Add(this.buttonImage);
        }

        /// <summary>
        /// Centres the icon. With a background 40 units wide and an icon whose converted width is
        /// 24, the offset is (40 - 24) / 2 = 8. Math.Round rounds halves to even, so 7.5 gives 8
        /// and 6.5 gives 6.
        /// </summary>
        private static void Handle_ImageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var button = obj as ImageButton;
            if (button != null)
            {
                var bitmap = new BitmapImage((Uri)e.NewValue);
                button.buttonImage.Source = bitmap;
                double left = Math.Round((button.normalRect.Width - bitmap.Width.FromPixelsToUnitsX()) / 2);
                double top = Math.Round((button.normalRect.Height - bitmap.Height.FromPixelsToUnitsY()) / 2);
                Canvas.SetLeft(button.buttonImage, left);
                Canvas.SetTop(button.buttonImage, top);
            }
        }

        public Uri ButtonImage
        {
            get
            {
                return (Uri)this.GetValue(ButtonImageProperty);
            }

            set
            {
                this.SetValue(ButtonImageProperty, value);
            }
        }
    }
}
