/*
 * Draws the base button slices, then a 16 by 16 icon loaded by ImageName from the Specific images
 * folder and centered on the button, one pixel lower in Stroke.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Garsatra.Editor.View.Buttons
{
    public class MSEditorImageButton : MSEditorButton
    {
        ImageSource _image;
        public string ImageName
        {
            protected get;
            set;
        }

        protected override void drawCache(DrawingContext dc, Rect rect)
        {
            base.drawCache(dc, rect);

            Size imgSize = new Size(16, 16);
            // The icon is loaded on the first draw with a non-empty ImageName and then reused for
            // every state.
            if (_image == null && !String.IsNullOrEmpty(ImageName))
            {
                _image = new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Specific/" + ImageName + ".png"));
            }

            if (_image == null)
            {
                return;
            }

            // Example: a Width of 40 gives x = round((40 - 16) / 2) - 1 = 11.
            double x = Math.Round((this.Width - imgSize.Width) / 2) - 1;
            double y = Math.Round((this.Height - imgSize.Height) / 2);

            Rect imageRect;
            if (ButtonState == MSButtonState.Stroke)
            {
                imageRect = new Rect(x, y + 1, imgSize.Width, imgSize.Height);
            }
            else
            {
                imageRect = new Rect(x, y, imgSize.Width, imgSize.Height);
            }

            dc.DrawImage(_image, imageRect);
        }
    }
}
