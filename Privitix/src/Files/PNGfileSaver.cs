/*
 * Specialises FileSaver for PNG output. It appends ".png" unless the path already ends with that
 * extension in any letter case, so "shot" becomes "shot.png", and it supplies a PngBitmapEncoder.
 */
using System;
using System.Windows.Media.Imaging;

namespace Garsatra.Files
{
    public class PNGfileSaver : FileSaver
    {
        protected override string CorrectFilePath(string path)
        {
            string res = path;
            if (!this.EndsWithRightExtension(path))
            {
                res += ".png";
            }
            return res;
        }

        private bool EndsWithRightExtension(string path)
        {
            return path.ToLower().EndsWith(".png");
        }

        protected override void PrepareEncoder()
        {
            encoder = new PngBitmapEncoder();
        }
    }
}
