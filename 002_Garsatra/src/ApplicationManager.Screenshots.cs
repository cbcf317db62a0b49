using Garsatra.Commands;

namespace Garsatra
{
    public partial class ApplicationManager
    {
        /// <summary>
        /// A region shot (a frozen one: over the picture taken as it starts), followed by the
        /// after-shot action of the settings.
        /// </summary>
        static partial void TakeCrop(bool frozen)
        {
            new ProcessBitmapDecorator(new CropShotCommand(frozen)).Execute();
        }

        /// <summary>
        /// A region shot that is uploaded at once.
        /// </summary>
        static partial void TakeCropAndUpload()
        {
            new ImmediateUploadDecorator(new CropShotCommand(false)).Execute();
        }

        static partial void TakeFullShot()
        {
            new ProcessBitmapDecorator(new FullShotCommand()).Execute();
        }

        static partial void TakeFullShotAfter10Seconds()
        {
            new ProcessBitmapDecorator(new FullShot10Command()).Execute();
        }

        static partial void OpenLastScreenshot()
        {
            new LastScreenshotOpenCommand().Execute();
        }
    }
}
