/*
 * Shows one fixed screenshot bitmap as a clipped layer. OnRender draws it at its own size through
 * the inherited offset and scale transform group. The DrawStage overloads paint the same bitmap
 * onto a caller's drawing context without that transform, either stretched to a given size or at
 * its own size.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garsatra.Editor.View.ProjectorComponents
{
    /// <summary>
    /// A layer which is responsible for the display of screenshot
    /// </summary>
    public class BackStage : LayerWithScaleOffset
    {
        public BitmapSource Screenshot
        {
            get { return shot; }
        }
        private BitmapSource shot;
        
        /// <summary>
        /// Set once in the constructor from the bitmap's Width and Height, which are in
        /// device-independent units.
        /// </summary>
        private Rect imageRect;


        public BackStage(BitmapSource screenshot)
        {
            shot = screenshot;
            imageRect = new Rect(0, 0, shot.Width, shot.Height);
            // Keeps the zoomed or offset screenshot from painting outside the layer's bounds.
            this.ClipToBounds = true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The Push and Pop pair limits the transform to this one image.
            dc.PushTransform(compositeTransform);
            dc.DrawImage(shot, imageRect);
            dc.Pop();
        }

        public void DrawStage(DrawingContext dc, double width, double height)
        {
            // Stretches the image to fill width by height, whatever its aspect ratio.
            dc.DrawImage(shot, new Rect(0, 0, width, height));
        }

        public void DrawStage(DrawingContext dc)
        {
            dc.DrawImage(shot, imageRect);
        }
    }
}
