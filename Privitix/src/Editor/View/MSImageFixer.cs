using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garsatra.Editor.View
{
    /// <summary>
    /// The editor's images by their path under Editor/View in this assembly, loaded once each.
    /// </summary>
    public static class MSImageFixer
    {
        private static readonly Dictionary<string, ImageSource> images = new Dictionary<string, ImageSource>();

        /// <summary>
        /// For example "Buttons/Images/Generic/btnEditor_left.png". A missing image throws.
        /// </summary>
        public static ImageSource imageNamed(string relativePath)
        {
            ImageSource image;
            if (!images.TryGetValue(relativePath, out image))
            {
                BitmapImage bitmap = new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/" + relativePath));
                bitmap.Freeze();
                images[relativePath] = image = bitmap;
            }
            return image;
        }
    }
}
