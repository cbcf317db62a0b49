/*
 * Tracks the editor's zoom factor and steps it through a ladder of fixed values held by
 * ScaleFixedValues. The zoom steps also stop at a separately set best-fit scale when it lies
 * before the next step. Each change to VisualScale raises VisualScaleChanged with the new value.
 * BestScale is stored silently, so it should be set before a zoom call needs it.
 */
namespace Garsatra.Editor.View.ProjectorComponents
{
    using System.ComponentModel;

    public class ViewportVisualScaler : INotifyPropertyChanged
    {
        private ScaleFixedValues fixedValues = new ScaleFixedValues();
        private double scale = 1.0;
        private double bestScale = 1.0;

        public event PropertyChangedEventHandler PropertyChanged;

        public event ScaleDelegate VisualScaleChanged;

        protected virtual void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        protected virtual void OnVisualScaleChanged()
        {
            if (this.VisualScaleChanged != null)
            {
                this.VisualScaleChanged(this.scale);
            }
        }

        public void SetBestScale()
        {
            this.VisualScale = this.bestScale;
        }

        /// <summary>
        /// Aligns the ladder to the current scale, then takes the lower neighbour unless bestScale
        /// lies below and nearer. At scale 1.0 with previous 0.75 and best 0.9, 0.1 &lt; 0.25 picks
        /// 0.9 and leaves the ladder cursor in place.
        /// </summary>
        public void ZoomMinus()
        {
            this.fixedValues.SetClosestToCurrent(this.VisualScale);
            double prev = this.fixedValues.PeekPrevious();
            double diffToBest = this.scale - this.bestScale;
            double diffToPrevious = this.scale - prev;
            if ((diffToBest > 0.0) && (diffToBest < diffToPrevious))
            {
                this.VisualScale = this.bestScale;
            }
            else
            {
                this.VisualScale = prev;
                this.fixedValues.MoveToPrevious();
            }
        }

        /// <summary>
        /// Mirror of ZoomMinus: at 1.0 with next 1.25 and best 1.1, 0.1 &lt; 0.25 picks 1.1. A best
        /// at or below the current scale is skipped.
        /// </summary>
        public void ZoomPlus()
        {
            this.fixedValues.SetClosestToCurrent(this.VisualScale);
            double next = this.fixedValues.PeekNext();
            double diffToBest = this.bestScale - this.scale;
            double diffToNext = next - this.scale;
            if ((diffToBest > 0.0) && (diffToBest < diffToNext))
            {
                this.VisualScale = this.bestScale;
            }
            else
            {
                this.VisualScale = next;
                this.fixedValues.MoveToNext();
            }
        }

        public void ZoomToBest()
        {
            this.VisualScale = this.bestScale;
        }

        /// <summary>
        /// Setting raises VisualScaleChanged even when the value is unchanged, but raises no
        /// PropertyChanged.
        /// </summary>
        public double VisualScale
        {
            get
            {
                return this.scale;
            }
            set
            {
                this.scale = value;
                this.OnVisualScaleChanged();
            }
        }

        public double BestScale
        {
            get
            {
                return this.bestScale;
            }
            set
            {
                this.bestScale = value;
            }
        }

        public delegate void ScaleDelegate(double scale);
    }
}
