/*
 * Gives a Canvas layer one transform group made of an offset translate, an optional resize scale
 * and a uniform zoom scale, applied in that order. The public setters replace individual
 * transforms and then RefreshTransform refills the group, which subclasses either push in OnRender
 * or use as their RenderTransform. Subclasses override the translate, resize, refresh and clip
 * hooks to handle the resize step elsewhere.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Resources;
using Garsatra.Editor.Shapes;
using Garsatra.Editor.Controller;
using Garsatra.Editor.Controller.Commands;

namespace Garsatra.Editor.View.ProjectorComponents
{
    /// <summary>
    /// A layer which defines the scaling and offset of its content
    /// </summary>
    public class LayerWithScaleOffset : Canvas
    {

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public LayerWithScaleOffset()
        {
            SetStartTransforms();
        }
        #endregion


        #region Transformations

        private const double InitScale = 1.0;

        private double Xoffset;
        private double Yoffset;

        protected TranslateTransform translateTransform;
        protected ScaleTransform scaleTransform;
        protected ScaleTransform resizeTransform;
        /// <summary>
        /// The group object is kept and refilled rather than replaced, so anything already holding
        /// it sees each update.
        /// </summary>
        protected TransformGroup compositeTransform;

        private void SetStartTransforms()
        {
            Xoffset = Yoffset = 0;
            translateTransform = new TranslateTransform(Xoffset, Yoffset);
            scaleTransform = new ScaleTransform(InitScale, InitScale);
            // Null until a resize is set, so RefreshTransform leaves that step out.
            resizeTransform = null;

            compositeTransform = new TransformGroup();
            compositeTransform.Children.Add(translateTransform);
            compositeTransform.Children.Add(scaleTransform);
        }

        /// <summary>
        /// The translate and resize hooks must run before RefreshTransform, which rebuilds the
        /// group from their results.
        /// </summary>
        public void SetOffsetAndScale(double newXoffset, double newYoffset, double newScale, double rscaleX, double rscaleY)
        {
            Xoffset = newXoffset;
            Yoffset = newYoffset;
            SetTranslateTransform(newXoffset, newYoffset, rscaleX, rscaleY);
            scaleTransform = new ScaleTransform(newScale, newScale);
            SetResizeTransform(rscaleX, rscaleY);
            RefreshTransform();
        }


        /// <summary>
        /// Changes only the zoom; the current translate and resize stay in the group.
        /// </summary>
        public void SetVisualScale(double newScale)
        {
            scaleTransform = new ScaleTransform(newScale, newScale);
            RefreshTransform();
        }

        protected virtual void SetTranslateTransform(double dx, double dy, double scaleX, double scaleY)
        {
            translateTransform = new TranslateTransform(dx, dy);
        }


        protected virtual void SetResizeTransform(double scaleX, double scaleY)
        {
            resizeTransform = new ScaleTransform(scaleX, scaleY);
        }

        /// <summary>
        /// Translate, then resize, then zoom: e.g. offset 5, resize 2 and zoom 3 map x=0 to
        /// (0+5)*2*3 = 30.
        /// </summary>
        protected virtual void RefreshTransform()
        {
            //Reset CompositeTransform
            compositeTransform.Children.Clear();
            compositeTransform.Children.Add(translateTransform);
            if (resizeTransform != null)
                compositeTransform.Children.Add(resizeTransform);
            compositeTransform.Children.Add(scaleTransform);
        }

        public virtual void SetClip(Point NW, Point SE, double scaleX, double scaleY)
        {
            // The base clip uses the corners as given; DrawingStage overrides this to scale them.
            this.Clip = new RectangleGeometry(new Rect(NW, SE));
        }

        #endregion
    }
}
