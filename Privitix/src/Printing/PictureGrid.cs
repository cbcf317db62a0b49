using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace Garsatra.Printing
{
    /// <summary>
    /// Picture Grid
    /// </summary>
    public class PictureGrid : Grid
    {
        /// <summary>
        /// Image shown in the preview, drawn at its own size and then scaled by the two factors
        /// below.
        /// </summary>
        BitmapSource pic;
        Rect rect;
        double mainScale = 1, addScale = 1;

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="picture"></param>
        public PictureGrid(BitmapSource picture)
        {
            // Keeps an image larger than the page preview from drawing over the gray area around
            // the page.
            this.ClipToBounds = true;
            this.pic = picture;
            rect = new Rect(0, 0, picture.Width, picture.Height);
        }

        /// <summary>
        /// Override OnRender
        /// </summary>
        /// <param name="dc">Drawing Context</param>
        protected override void OnRender(DrawingContext dc)
        {
            // Scales compose: the page-to-window scale outermost, the fit-to-page scale inside it,
            // so the preview shows the image as it lands on the page, shrunk to the window.
            dc.PushTransform(new ScaleTransform(mainScale, mainScale));
            dc.PushTransform(new ScaleTransform(addScale, addScale));
            dc.DrawImage(pic, rect);
            dc.Pop();
            dc.Pop();
        }

        /// <summary>
        /// Main Scale
        /// </summary>
        /// <param name="scale"></param>
        public void SetMainScale(double scale)
        {
            this.mainScale = scale;
        }

        /// <summary>
        /// Additional Scale
        /// </summary>
        /// <param name="addscale"></param>
        public void SetAdditionalScale(double addscale)
        {
            this.addScale = addscale;
        }
    }
}
