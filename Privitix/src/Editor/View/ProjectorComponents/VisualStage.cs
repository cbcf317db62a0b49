/*
 * Hosts DrawingVisual objects directly as its visual children. The visuals list is what
 * VisualChildrenCount and GetVisualChild report, so WPF renders and hit-tests exactly the list's
 * contents. Adding and deleting keep the list, the visual tree and the logical tree in step, and
 * RefreshTransform applies the base class's composite transform as RenderTransform.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;

namespace Garsatra.Editor.View.ProjectorComponents
{
    public class VisualStage : LayerWithScaleOffset
    {
        protected List<DrawingVisual> visuals = new List<DrawingVisual>();
        protected override void RefreshTransform()
        {
            base.RefreshTransform();

            RenderTransform = compositeTransform;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return visuals.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }


        public void AddEditorDrawingVisual(DrawingVisual visual)
        {
            visuals.Add(visual);
            this.AddVisualChild(visual);
            this.AddLogicalChild(visual);
        }

        public void DeleteEditorDrawingVisual(DrawingVisual visual)
        {
            try
            {
                visuals.Remove(visual);
                this.RemoveVisualChild(visual);
                this.RemoveLogicalChild(visual);
            }
            catch { }
        }


        /// <summary>
        /// Children are detached from both trees before the list is emptied, because the loop needs
        /// the list to find them.
        /// </summary>
        public void Clear()
        {
            foreach (DrawingVisual element in visuals)
            {
                this.RemoveVisualChild(element);
                this.RemoveLogicalChild(element);
            }

            visuals.Clear();
        }

        /// <summary>
        /// The point is in this stage's coordinates. The method returns null when nothing is hit or
        /// when the hit is not a DrawingVisual.
        /// </summary>
        public DrawingVisual GetVisualWithHit(Point position)
        {
            HitTestResult result = VisualTreeHelper.HitTest(this, position);
            if (result != null)
            {
                var visualHit = result.VisualHit;
                if (visualHit == null || !(visualHit is DrawingVisual))
                {
                    return null;
                }

                return (DrawingVisual)visualHit;
            }

            return null;
        }
    }
}
