/*
 * JPEG variant of FileSaver: it makes sure the target path carries a JPEG extension and builds a
 * JpegBitmapEncoder whose quality comes from the settings.
 */
using System.Windows.Media.Imaging;
using Garsatra.AppSettings;

namespace Garsatra.Files
{
    public class JPGfileSaver : FileSaver
    {

        protected override string CorrectFilePath(string path)
        {
            string result = path;
            if (!EndsWithRightExtension(path))
            {
                result += ".jpg";
            }            
            return result;
        }

        private bool EndsWithRightExtension(string path)
        {
            // The check ignores case, so "Shot.JPEG" is kept as is, while "shot.png" becomes
            // "shot.png.jpg".
            return path.ToLower().EndsWith(".jpg") || path.ToLower().EndsWith(".jpeg");
        }

        protected override void PrepareEncoder()
        {
            encoder = new JpegBitmapEncoder();
            ( encoder as JpegBitmapEncoder ).QualityLevel = (int)SettingsManager.Instance.JpegQuality;
        }
    }
}
