/*
 * A glow layer that folds the resize factors into its translation, so (dx, dy) becomes (dx*scaleX,
 * dy*scaleY), and replaces the base resize step with nothing. Its clip scales both corners: NW
 * (10,20) and SE (110,70) with factors of 0.5 give (5,10)-(55,35).
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;

namespace Garsatra.Editor.View.ProjectorComponents
{
    public class GlowStage : VisualStage
    {
        protected override void SetTranslateTransform(double dx, double dy, double scaleX, double scaleY)
        {
            translateTransform = new TranslateTransform(dx * scaleX, dy * scaleY);
        }

        protected override void SetResizeTransform(double scaleX, double scaleY)
        {
        }

        public override void SetClip(Point NW, Point SE, double scaleX, double scaleY)
        {
            ScaleTransform sctransform = new ScaleTransform(scaleX, scaleY);
            Clip = new RectangleGeometry(new Rect(sctransform.Transform(NW), sctransform.Transform(SE)));
        }
    }

}
