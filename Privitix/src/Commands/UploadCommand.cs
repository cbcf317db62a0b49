/*
 * Wraps one image and its upload options so they can be placed on the shared UploadQueue as an
 * ImageRequest. The command reports finished as soon as the request is queued, not when the upload
 * completes.
 */
using System;
using System.Windows.Media.Imaging;
using Garsatra.Files;
using Garsatra.Server;

namespace Garsatra.Commands
{
    public class UploadCommand : MainCommand
    {
        private BitmapSource picture;
        private FileTitle title;
        private bool fromEditor;
        private String folderid;
        private String share;
        private Uploader uploader;

        /// <summary>
        /// The folder id, share URL and uploader are optional and default to null. They are passed
        /// to the ImageRequest unchanged.
        /// </summary>
        public UploadCommand(BitmapSource thePicture, FileTitle theTitle, bool theFromEditorIndicator, String theFolderid = null, String shareUrl = null, Uploader theUploader = null)
        {
            this.picture = thePicture;
            this.title = theTitle;
            this.fromEditor = theFromEditorIndicator;
            this.folderid = theFolderid;
            this.share = shareUrl;
            this.uploader = theUploader;
        }

        protected override void ImplementCommand()
        {
            UploadQueue.Instance.Enqueue(new ImageRequest(this.picture,
                                                          this.title,
                                                          this.fromEditor,
                                                          this.folderid,
                                                          this.share,
                                                          this.uploader));
            // Finishing here means the command ends once the request is queued, while the upload
            // proceeds later through the queue.
            RaiseCommandFinished();
        }
    }
}
