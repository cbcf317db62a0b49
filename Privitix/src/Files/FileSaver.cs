using System;
using System.IO;
using System.Windows.Media.Imaging;
using Garsatra.Logs;

namespace Garsatra.Files
{
    /// <summary>
    /// Writes a picture to a file with the encoder that the subclass prepares, at the path with
    /// the extension that the subclass corrects.
    /// </summary>
    public abstract class FileSaver
    {
        protected BitmapEncoder encoder;

        /// <summary>
        /// Returns false, with the error logged, when the file cannot be written.
        /// </summary>
        public bool Save(BitmapSource picture, string path, bool fromEditor)
        {
            try
            {
                PrepareEncoder();
                encoder.Frames.Add(BitmapFrame.Create(picture));
                using (FileStream stream = new FileStream(CorrectFilePath(path), FileMode.Create))
                {
                    encoder.Save(stream);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("FileSaver.Save", ex);
                return false;
            }
        }

        protected abstract string CorrectFilePath(string path);

        protected abstract void PrepareEncoder();
    }
}
