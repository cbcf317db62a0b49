using System;
using Garsatra.LatestUploads;

namespace Garsatra.Commands
{
    /// <summary>
    /// Stores one uploaded picture, with its miniature, for the recent uploads list.
    /// </summary>
    public class AddPictureToLatestCommand : MainCommand
    {
        private string title;
        private DateTime dt;
        private byte[] picture;
        private string extension;
        private string link;

        public AddPictureToLatestCommand(string theTitle, DateTime theDt, byte[] thePicture, string theExtension, string theLink)
        {
            title = theTitle;
            dt = theDt;
            picture = thePicture;
            extension = theExtension;
            link = theLink;
        }

        protected override void ImplementCommand()
        {
            // Uploads is changed only through the main thread.
            MainCommand.ExecuteInMainThread(new MainThreadProcedure(Add));
            RaiseCommandFinished();
        }

        private void Add()
        {
            Uploads.Instance.AddRecentPicture(title, dt, picture, extension, link);
        }
    }
}
