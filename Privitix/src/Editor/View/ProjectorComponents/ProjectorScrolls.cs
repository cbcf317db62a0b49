/*
 * Keeps a framed picture placed inside a scrollable canvas and exposes scrollbar state for
 * binding. HandleViewportChanged receives the visible area size (camera) and the content size
 * (viewport), records both, then publishes scrollbar ranges and sizes. It then moves the frame
 * through SetNewLeft and SetNewTop, which clamp the offset, toggle scrollbar visibility and
 * position the frame on the canvas. Scrollbar drags come back through BottomPosition and
 * RightPosition, which feed the same clamping path, so both directions share the current* fields
 * as the single record of layout.
 */
namespace Garsatra.Editor.View.ProjectorComponents
{
    using Garsatra.Editor.Controller;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public class ProjectorScrolls : INotifyPropertyChanged
    {
        /// <summary>
        /// Source of IsShadowToPicture, which decides whether the shadow offsets below are applied.
        /// </summary>
        private EditorController context;
        /// <summary>
        /// False until the first HandleViewportChanged with non-zero sizes; before that the Correct
        /// methods pass offsets through unclamped.
        /// </summary>
        private bool isSet;
        private double currentViewportHeight;
        private double currentViewportWidth;
        private double currentTop;
        private double currentLeft;
        private double currentCameraWidth;
        private double currentCameraHeight;
        /// <summary>
        /// The element moved on its parent Canvas; its Left and Top are the negated scroll
        /// positions.
        /// </summary>
        private Frame frame;
        protected double vwidth;
        protected double vheight;
        protected double horMax;
        protected double verMax;
        protected double rightPosition;
        protected double bottomPosition;
        /// <summary>
        /// Holds bool.ToString() output ("True"/"False") once set by SetNewTop.
        /// </summary>
        protected object rightCanShow;
        protected object bottomCanShow;

        public event PropertyChangedEventHandler PropertyChanged;

        public ProjectorScrolls(Frame theFrame, EditorController controller)
        {
            this.vwidth = 10.0;
            this.vheight = 5.0;
            this.horMax = 30.0;
            this.verMax = 20.0;
            this.rightPosition = 10.0;
            this.rightCanShow = "true";
            this.bottomCanShow = "true";
            this.frame = theFrame;
            this.context = controller;
        }

        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public double CurrentTop
        {
            get
            {
                return this.currentTop;
            }
        }

        public double CurrentLeft
        {
            get
            {
                return this.currentLeft;
            }
        }

        public double CurrentViewportWidth
        {
            get
            {
                return this.currentViewportWidth;
            }
        }

        public double CurrentViewportHeight
        {
            get
            {
                return this.currentViewportHeight;
            }
        }

        /// <summary>
        /// Each shadow offset is the PictureShadow value only while the controller shows a shadow,
        /// otherwise 0.
        /// </summary>
        private double ShadowTopOffset
        {
            get
            {
                if (!this.context.IsShadowToPicture)
                {
                    return 0.0;
                }
                return PictureShadow.shadowOffsetTop;
            }
        }

        private double ShadowBottomOffset
        {
            get
            {
                if (!this.context.IsShadowToPicture)
                {
                    return 0.0;
                }
                return PictureShadow.shadowOffsetBottom;
            }
        }

        private double ShadowLeftOffset
        {
            get
            {
                if (!this.context.IsShadowToPicture)
                {
                    return 0.0;
                }
                return PictureShadow.shadowOffsetLeft;
            }
        }

        private double ShadowRightOffset
        {
            get
            {
                if (!this.context.IsShadowToPicture)
                {
                    return 0.0;
                }
                return PictureShadow.shadowOffsetRight;
            }
        }

        /// <summary>
        /// Receives the camera size, not the content size, so bound scrollbars get the visible span
        /// as their thumb size.
        /// </summary>
        public double ViewportWidth
        {
            get
            {
                return this.vwidth;
            }
            set
            {
                this.vwidth = value;
                this.OnPropertyChanged("ViewportWidth");
            }
        }

        public double ViewportHeight
        {
            get
            {
                return this.vheight;
            }
            set
            {
                this.vheight = value;
                this.OnPropertyChanged("ViewportHeight");
            }
        }

        /// <summary>
        /// Scroll range: content width minus camera width, negative when the content is narrower
        /// than the camera.
        /// </summary>
        public double HorizontalMax
        {
            get
            {
                return this.horMax;
            }
            set
            {
                this.horMax = value;
                this.OnPropertyChanged("HorizontalMax");
            }
        }

        public double VerticalMax
        {
            get
            {
                return this.verMax;
            }
            set
            {
                this.verMax = value;
                this.OnPropertyChanged("VerticalMax");
            }
        }

        /// <summary>
        /// Horizontal scroll offset, always the negated frame Left. The equality check stops the
        /// round trip through SetNewLeft, which assigns this property again; if clamping changes
        /// the value, one extra pass settles on the clamped result.
        /// </summary>
        public double BottomPosition
        {
            get
            {
                return this.bottomPosition;
            }
            set
            {
                if (this.bottomPosition != value)
                {
                    this.bottomPosition = value;
                    this.SetNewLeft(-bottomPosition);
                    this.OnPropertyChanged("BottomPosition");
                }
            }
        }

        /// <summary>
        /// Vertical scroll offset, the negated frame Top, kept in step with SetNewTop the same way
        /// as BottomPosition.
        /// </summary>
        public double RightPosition
        {
            get
            {
                return this.rightPosition;
            }
            set
            {
                if (this.rightPosition != value)
                {
                    this.rightPosition = value;
                    this.SetNewTop(-rightPosition);
                    this.OnPropertyChanged("RightPosition");
                }
            }
        }

        public object RightCanShow
        {
            get
            {
                return this.rightCanShow;
            }
            set
            {
                this.rightCanShow = value;
                this.OnPropertyChanged("RightCanShow");
            }
        }

        public object BottomCanShow
        {
            get
            {
                return this.bottomCanShow;
            }
            set
            {
                this.bottomCanShow = value;
                this.OnPropertyChanged("BottomCanShow");
            }
        }

        /// <summary>
        /// A null args keeps the last content size, so a camera-only resize reuses it and the
        /// ratios below stay at 1.
        /// </summary>
        public void HandleViewportChanged(double cameraWidth, double cameraHeight, ViewportEventArgs args)
        {
            double newLeft;
            double newTop;
            double viewportWidth = this.currentViewportWidth;
            double viewportHeight = this.currentViewportHeight;
            if (args != null)
            {
                viewportWidth = args.ViewportWidth;
                viewportHeight = args.ViewportHeight;
            }
            // Any zero dimension aborts before state changes, which also keeps the ratio divisors
            // below non-zero once isSet is true.
            if (((viewportWidth == 0.0) || (viewportHeight == 0.0)) || ((cameraWidth == 0.0) || (cameraHeight == 0.0)))
            {
                return;
            }
            // The first layout centres the content: camera 800, content 1000 gives Left =
            // round(-200 / 2) = -100.
            if (!this.isSet)
            {
                newLeft = (int)Math.Round((cameraWidth - viewportWidth) / 2.0);
                newTop = (int)Math.Round((cameraHeight - viewportHeight) / 2.0);
                this.isSet = true;
            }
            else
            {
                // Later layouts keep the content point under the camera centre fixed while the
                // content scales. With Left -100, previous camera 800 (half 400) and content 1000
                // growing to 2000, the ratio is 2, so Left = (-100 - 400) * 2 + 400 = -600. The
                // point 500 of 1000 becomes 1000 of 2000.
                double viewportWidthMulti = (this.currentViewportWidth != 0.0) ? (viewportWidth / this.currentViewportWidth) : 1.0;
                double viewportHeightMulti = (this.currentViewportHeight != 0.0) ? (viewportHeight / this.currentViewportHeight) : 1.0;
                double halfWidth = this.currentCameraWidth / 2;
                double halfHeight = this.currentCameraHeight / 2;
                newLeft = ((this.currentLeft - halfWidth) * viewportWidthMulti) + halfWidth;
                newTop = ((this.currentTop - halfHeight) * viewportHeightMulti) + halfHeight;
            }
            // Stored before SetNewLeft and SetNewTop because CorrectLeft and CorrectTop read these
            // fields to clamp.
            this.currentCameraWidth = cameraWidth;
            this.currentCameraHeight = cameraHeight;
            this.currentViewportHeight = viewportHeight;
            this.currentViewportWidth = viewportWidth;
            this.ViewportWidth = cameraWidth;
            this.ViewportHeight = cameraHeight;
            this.HorizontalMax = viewportWidth - cameraWidth;
            this.VerticalMax = viewportHeight - cameraHeight;
            this.SetNewLeft(newLeft);
            this.SetNewTop(newTop);
        }

        /// <summary>
        /// Clamps the offset, then updates scrollbar visibility, the bound position, the frame's
        /// canvas Left and currentLeft, in that order.
        /// </summary>
        private void SetNewLeft(double newLeft)
        {
            bool visibleScroll;
            double left = this.CorrectLeft(newLeft, out visibleScroll);
            this.BottomCanShow = visibleScroll.ToString();
            this.BottomPosition = -left;
            Canvas.SetLeft(this.frame, left);
            this.currentLeft = left;
        }

        /// <summary>
        /// Returns a Left in the range [camera - content, 0] when the content is wider than the
        /// camera. When it fits, it centres it and hides the scrollbar: camera 800, content 600
        /// gives 100. Content 1000 with a requested -300 clamps to -200.
        /// </summary>
        private double CorrectLeft(double left, out bool visibleScroll)
        {
            if (!this.isSet)
            {
                visibleScroll = false;
                return left;
            }
            if (this.currentCameraWidth >= this.currentViewportWidth)
            {
                visibleScroll = false;
                return (int)Math.Round((this.currentCameraWidth - this.currentViewportWidth) / 2.0);
            }
            if ((left > 0.0) && (this.currentViewportWidth > this.currentCameraWidth))
            {
                visibleScroll = true;
                return 0.0;
            }
            if ((this.currentViewportWidth + left) < this.currentCameraWidth)
            {
                visibleScroll = true;
                return this.currentCameraWidth - this.currentViewportWidth;
            }
            visibleScroll = true;
            return left;
        }

        /// <summary>
        /// Vertical counterpart of SetNewLeft, driving the right-hand scrollbar.
        /// </summary>
        private void SetNewTop(double newTop)
        {
            bool visibleScroll;
            double top = this.CorrectTop(newTop, out visibleScroll);
            this.RightCanShow = visibleScroll.ToString();
            this.RightPosition = -top;
            Canvas.SetTop(this.frame, top);
            this.currentTop = top;
        }

        /// <summary>
        /// Same clamping as CorrectLeft using heights: camera 600, content 900 keeps top within
        /// [-300, 0]. Content 400 centres at 100 with the scrollbar hidden.
        /// </summary>
        private double CorrectTop(double top, out bool visibleScroll)
        {
            if (!this.isSet)
            {
                visibleScroll = false;
                return top;
            }
            if (this.currentCameraHeight >= this.currentViewportHeight)
            {
                visibleScroll = false;
                return (int)Math.Round((this.currentCameraHeight - this.currentViewportHeight) / 2.0);
            }
            if ((top > 0.0) && (this.currentViewportHeight > this.currentCameraHeight))
            {
                visibleScroll = true;
                return 0.0;
            }
            if ((this.currentViewportHeight + top) < this.currentCameraHeight)
            {
                visibleScroll = true;
                return this.currentCameraHeight - this.currentViewportHeight;
            }
            visibleScroll = true;
            return top;
        }
    }
}
