using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;

namespace Garsatra.Editor.View.ProjectorComponents
{
    /// <summary>
    /// Viewport exposes a several tools to manage screenshot frame: zooming, resizing capabilities, 
    /// nested tasks & etc. Typically there is an object for each screenshot that is opened
    /// in the editor and on the moment of creation Viewport object source image & desired
    /// measures for frame are set.
    /// </summary>
     public class Viewport : Canvas, INotifyPropertyChanged
    {
        #region Fields
       
        /// <summary>
        /// Fires when one of the viewport relative properties change
        /// </summary>
               public event PropertyChangedEventHandler PropertyChanged;
       
        /// <summary>
        /// Actually fires
        /// </summary>
               /// <param name="name">Name of the property</param>
               protected virtual void OnPropertyChanged(string name)
               {
                   // Fire the corresponding event
                   if (PropertyChanged != null)
                   {
                       PropertyChanged(this, new PropertyChangedEventArgs(name));
                   }
               }

               #endregion Fields

        /// <summary>
        /// Easy access to vertical resize value
        /// </summary>
        public double ResizeScaleX
        {
            get { return resizeScaleX; }
        }

        /// <summary>
        /// Easy acces to horizontal resize value
        /// </summary>
        public double ResizeScaleY
        {
            get { return resizeScaleY; }
        }

        /// <summary>
        /// Controller of all scales of viewport
        /// </summary>
        protected ViewportVisualScaler visualScaler = new ViewportVisualScaler();

        /// <summary>
        /// Scales settings, they define the relation between the visual and actual sizes of Snap's regions.
        /// </summary>
        /// 
        protected double resizeScaleX = 1;
        protected double resizeScaleY = 1;

        protected Size ResizeScale
        {
            get { return new Size(resizeScaleX, resizeScaleY); }
            set
            {
                resizeScaleX = value.Width;
                resizeScaleY = value.Height;
                OnPropertyChanged("RelativeScale");
            }
        }
        

        /// <summary>
        /// Gets visual scale
        /// </summary>
        public double VisualScale
        {
            get { return visualScaler.VisualScale; }
            protected set
            {
                visualScaler.VisualScale = value;
            }
        }

        /// <summary>
        /// North-West point
        /// </summary>
        protected Point NW;
        
        /// <summary>
        /// Easy access to NorthWest point
        /// </summary>
        public Point NorthWestPoint
        {
            get { return NW; }
        }
        
        /// <summary>
        /// Southeast point
        /// </summary>
        protected Point SE;

        /// <summary>
        /// Easy access to SouthEast point
        /// </summary>
        public Point SouthEastPoint
        {
            get { return SE; }
        }

        /// <summary>
        ///  Defines visible width taking resize into account
        /// </summary>
        protected double RealVisibleWidth
        {
            // This is the visible size in resized units, before zoom. Abs keeps it positive if SE
            // lies left of NW.
            get { return Math.Abs(SE.X - NW.X) * resizeScaleX; }
        }
        /// <summary>
        ///  Defines visible height taking resize into account
        /// </summary>
        protected double RealVisibleHeight
        {
            get { return Math.Abs(SE.Y - NW.Y) * resizeScaleY; }
        }

        /// <summary>
        ///  Defines scaled width taking resize into account
        /// </summary>
        protected double ScaledVisibleWidth
        {
            // This is the same size in on-screen pixels, multiplied by the zoom as well.
            get { return Math.Abs(SE.X - NW.X) * VisualScale * resizeScaleX; }
        }

        /// <summary>
        ///  Defines scaled height taking resize into account
        /// </summary>
        protected double ScaledVisibleHeight
        {
            get { return Math.Abs(SE.Y - NW.Y) * VisualScale * resizeScaleY; }
        }

        protected double originalWidth;
        protected double originalHeight;

        #region Xoffsets
        protected double Xoffset
        {
            // If NW moves right by 100, the offset is -100, which shifts the image left on the
            // canvas.
            get { return -NW.X; }
        }

        protected double Yoffset
        {
            get { return -NW.Y; }
        }
        #endregion

        #region GeometryEvents

        /// <summary>
        /// Fires when the visual measures of the viewport change
        /// </summary>
        public event EventHandler<ViewportEventArgs> ViewportGeometryChanged;

        /// <summary>
        /// Notifies subscribers about new visual measures
        /// </summary>
        protected virtual void RaiseViewportGeometryChanged()
        {
            if (ViewportGeometryChanged != null)
            {
                // Subscribers receive the on-screen size, the same values just assigned to Width
                // and Height.
                ViewportGeometryChanged(this, new ViewportEventArgs(ScaledVisibleWidth, ScaledVisibleHeight));
            }
        }

        #endregion

        #region StoringOfMeasures

        private Size previousDesiredSize = Size.Empty;

        private bool preserveRatio = true;

        private Size tempSize = new Size();

        /// <summary>
        /// Size.Empty means no real size has been chosen. FrameRealSize then falls back to the rect
        /// size, and IsSizeSet is false.
        /// </summary>
        protected Size frameRealSize = Size.Empty;

        #endregion


        #region FrameParameters

        /// <summary>
        /// The essence of the constructor, should be called as supervise.
        /// </summary>
        /// <param name="imageWidth">Width of the source Bitmap</param>
        /// <param name="imageHeight">Height of the source Bitmap</param>
        /// <param name="desiredWidth">Width of control viewport was initialized with</param>
        /// <param name="desiredHeight">Height of control viewport was initialized with</param>
        protected Viewport(double imageWidth, double imageHeight, double desiredWidth, double desiredHeight)
        {
            // If somebody deals with me, you expect to get big piece of pie
            PreventNonPositive(ref imageWidth);
            // A side at or below zero becomes 1, so originalWidth and originalHeight are at least
            // 1 from here on.
            PreventNonPositive(ref imageHeight);

            // Do core settings from the source
            originalWidth = imageWidth;
            originalHeight = imageHeight;
            // NW and SE are both still (0,0) here, because SetBoundingPoints has not run yet.
            // RealVisibleWidth is therefore zero and the recount this setter triggers does
            // nothing. BestScale is first computed by a later recount, such as
            // SetFirstDesiredMeasures.
            PreviousDesiredSize = new Size(desiredWidth, desiredHeight);
            PreventZeroMeasures();

            // Create NWP and SEP
            SetBoundingPoints();

            // Subscribe to scaling events
            visualScaler.VisualScaleChanged += new ViewportVisualScaler.ScaleDelegate(HandleScaleChanged);
        }

        /// <summary>
        /// On scale change frame geometry has to be recalculated
        /// </summary>
        /// <param name="newScale">Delegate signature. Not used.</param>
        private void HandleScaleChanged(double newScale)
        {
            // Every VisualScale change, from any zoom method, resizes the canvas and raises
            // ViewportGeometryChanged.
            SetNewFrameGeometry();
        }

        /// <summary>
        /// Zero NWP & SEP points will result in zero scale, infinite resizing etc.
        /// </summary>
        private void PreventZeroMeasures()
        {
            if (originalWidth == 0.0 || originalHeight == 0.0)
            {
                throw new Exception("Image with zero measures is not allowed");
            }
        }

        /// <summary>
        /// With initial source image measures, calculate NWP & SEP
        /// </summary>
        private void SetBoundingPoints()
        {
            NW = new Point(0, 0);
            SE = new Point(originalWidth, originalHeight);
        }

        /// <summary>
        /// Sets the Size value that is appropriate to fit current source image.
        /// forces scale list recountment
        /// </summary>
        private Size PreviousDesiredSize
        {
            get { return previousDesiredSize; }
            set
            {
                previousDesiredSize = value;
                RecountBestScale();
            }
        }
        #endregion

        #region ScaleManagement

        /// <summary>
        /// Ensure that current visual size of the content is still the biggest scale
        /// that can fit in desired sizes predifined
        /// </summary>
        public void RecountBestScale()
        {
            // This reuses the size stored by the last PreviousDesiredSize assignment. The
            // two-argument overload does not store its arguments.
            RecountBestScale(PreviousDesiredSize.Width, PreviousDesiredSize.Height);
        }

        /// <summary>
        /// Ensure that current visual size of the content is still the biggest scale
        /// that can fit in supplied sizes
        /// </summary>

        public void RecountBestScale(double encounteredProjectorWidth, double encounteredProjectorHeight)
        {
            // What is best scale for width and height altogether
            if (RealVisibleHeight != 0.0 && RealVisibleWidth != 0.0)
            {
                // We should return scale that will work for both width and height, otherwise access part is clipped
                double scaleBasedOnWidth = encounteredProjectorWidth / RealVisibleWidth;
                // The guard above skips a zero-sized area to avoid dividing by zero and leaves
                // BestScale as it was. Example: a projector of 800x600 and a visible area of
                // 1600x900 give 0.5 and 0.667, and the smaller value, 0.5, fits both sides.
                double scaleBasedOnHeight = encounteredProjectorHeight / RealVisibleHeight; 
            
                // Inended scale is minimum of two
                double targetScale = Math.Min(scaleBasedOnWidth, scaleBasedOnHeight);
            
                // Never enlarge beyond the actual size
                if (targetScale > 1)
                {
                    // An image smaller than the projector, such as 400x300 in 800x600, would get 2
                    // but is shown at 1.
                    targetScale = 1;
                }

                // Assign it
                visualScaler.BestScale = targetScale;
            }
        }

        /// <summary>
        /// Applies new visual size to the content considering resizing settings
        /// </summary>
        private void CountFirstScale()
        {
            RecountBestScale();
            // Unlike CountScale, this applies the best scale, so any zoom the user chose is
            // replaced.
            visualScaler.SetBestScale();
            // Geometry is set here whether or not applying the scale raises VisualScaleChanged.
            SetNewFrameGeometry();
        }

        /// <summary>
        /// If new measures fit the same rule as original image, recount scale only
        /// </summary>
        private void CountScale()
        {
            // Only the stored BestScale is refreshed. The current VisualScale, and with it the
            // user's zoom, stays as it is.
            RecountBestScale();
            SetNewFrameGeometry();
            
        }


        /// <summary>
        /// On resizing content has to be withdrawn from canvas, because it wants to stretch all over the canvas
        /// and to occupy First Child Row.
        /// </summary>
        private void SetNewFrameGeometry()
        {
            // A 1600x900 region with resize 1 and VisualScale 0.5 makes the canvas 800x450.
            this.Width = ScaledVisibleWidth;
            this.Height = ScaledVisibleHeight;
            RaiseViewportGeometryChanged();
        }

        /// <summary>
        /// If desired measures (width and height) have changed, save these values and
        /// try to resize actual image preserving aspect ratio, that is don't not allow image to go out of bounds
        /// </summary>
        /// <param name="desiredWidth">New desired width</param>
        /// <param name="desiredHeight">New desired height</param>
        public void SetFirstDesiredMeasures(double desiredWidth, double desiredHeight)
        {
            // The setter already recounts. CountFirstScale recounts again before applying the
            // result.
            PreviousDesiredSize = new Size(desiredWidth, desiredHeight);
            CountFirstScale();
        }

        /// <summary>
        /// Leaving aside other parameters, our NorthWestPoint and SouthEastPoint points
        /// are enough for rendering source bitmap. State is easily transferable. Point is a structure,
        /// therefore no worried to meet reference-type relation.
        /// </summary>
        /// <returns>Director Rect object that constraint frame on source image</returns>
        public Rect GetCurrentRect()
        {
            Point nw2, se2;
            GetCurrentRect(out nw2, out se2);
            // Rect(Point, Point) takes the minimum and maximum of both corners, so the size is
            // non-negative even if SE lies left of or above NW.
            return new Rect(nw2, se2);
        }

        /// <summary>
        /// Direct method for getting NW and SE points
        /// </summary>
        /// <param name="northWest"></param>
        /// <param name="southEast"></param>
        public void GetCurrentRect(out Point northWest, out Point southEast)
        {
            northWest = NW;
            southEast = SE;
        }

        /// <summary>
        /// Scales points if resize operation was performed
        /// </summary>
        /// <param name="original">Input point</param>
        /// <returns>Resized point</returns>
        private Point ScaledVisualPoint(Point original)
        {
            return new Point(
                                original.X * resizeScaleX,
                                original.Y * resizeScaleY
                            );
        }

        /// <summary>
        /// Defines the moment when NWP and SEP points were modified by anyone and re-evaluates all scales.
        /// </summary>
        /// <param name="newRect"></param>
        public void SetNewRect(Rect newRect)
        {
            NW = new Point(newRect.Left, newRect.Top);
            SE = new Point(newRect.Right, newRect.Bottom);
            // CountScale runs with the resize scales still in force, and RecountNewSize then
            // derives the real size of the new region from them. A frame resized by 2 keeps that
            // factor, so a new 300-wide rect gets a real width of 600.
            CountScale();
            RecountNewSize();
        }

        /// <summary>
        /// Save real size taking possibly applied resize into account so that we could continue working in
        /// unresized window. Real size is always what user reserved.
        /// </summary>
        public void RecountNewSize()
        {
            // Useful when applies resize
            if (frameRealSize != Size.Empty)
            {
                // Set width and height
                frameRealSize.Width = Math.Round(Math.Abs(NW.X - SE.X) * resizeScaleX);
                // Both sides use Abs and are rounded. Size's setters throw on a negative value and
                // on Size.Empty, which is why the real size is only touched once it has been set.
                frameRealSize.Height = Math.Round(Math.Abs(NW.Y - SE.Y) * resizeScaleY);
            }
        }
        #endregion

        #region ZoomMethods
        /// <summary>
        /// Direct implementation of zoom plus user interface component.
        /// </summary>
        public void ZoomPlus()
        {
            visualScaler.ZoomPlus();
        }

        /// <summary>
        /// Direct implementation of zoom minus user interface component.
        /// </summary>
        public void ZoomMinus()
        {
            visualScaler.ZoomMinus();
        }

        /// <summary>
        /// Direct implementation of zoom fit user interface component.
        /// </summary>
        public void ZoomFit()
        {
            visualScaler.SetBestScale();
        }

        #endregion

        #region ResizeMethods

        /// <summary>
        /// Gets or sets a value indicating whether [preserve ratio].
        /// </summary>
        /// <value><c>true</c> if [preserve ratio]; otherwise, <c>false</c>.</value>
        public bool PreserveRatio
        {
            get { return preserveRatio; }
            set
            {
                // Turning the ratio on refits the current frame with saveWidth null. A wide ratio
                // (>= 1) keeps the width and derives the height; a tall one keeps the height.
                // Turning it off changes no size.
                preserveRatio = value;
                if (value)
                {
                    // save values if got "true"
                    tempSize = FrameRealSize;
                    // tempSize is passed by ref and comes back rounded and refitted. If the fit
                    // succeeds, frameRealSize is set, so IsSizeSet becomes true even when no size
                    // was typed.
                    SetTemporaryRealSize(ref tempSize, null);
                }
                OnPropertyChanged("PreserveRatio");
            }
        }

        /// <summary>
        /// Gets or sets the width of the frame. Is defined as actual width of
        /// zone enclosed by Snap frame, it can be less or larger than visible width.
        /// </summary>
        /// <value>The width of the frame.</value>
        public string FrameWidthText
        {
            get { return FrameWidth.ToString(); }
            set 
            {
                try
                {
                    // Empty, non-numeric or out-of-range text makes Parse throw, and a negative
                    // number makes Size's Width setter throw. The catch drops both, so the width
                    // stays unchanged.
                    int number = Int32.Parse(value);
                    FrameWidth = number;
                }
                catch { }
            }
        }

        public string FrameHeightText
        {
            get { return FrameHeight.ToString(); }
            set 
            {
                try
                {
                    // Bad input is dropped in the same way as in FrameWidthText.
                    int number = Int32.Parse(value);
                    FrameHeight = number;
                }
                catch { }
            }
        }

        public int FrameWidth
        {
            get
            {
                // Math.Round rounds halves to even, so 2.5 shows as 2.
                return (int)Math.Round(FrameRealSize.Width);
            }
            set
            {
                // Width is the typed side. The current height comes along and is derived anew when
                // the ratio is kept; with ratio 1.5, a width of 900 gives a height of 600.
                tempSize.Width = value;
                tempSize.Height = FrameRealSize.Height;
                SetTemporaryRealSize(ref tempSize, true);
            }
        }
 
        public int FrameHeight
        {
            get { return (int)Math.Round(FrameRealSize.Height); }
            set
            {
                tempSize.Width = FrameRealSize.Width;
                tempSize.Height = value;
                // false marks height as the typed side. With ratio 1.5, a height of 400 gives a
                // width of 600.
                SetTemporaryRealSize(ref tempSize, false);
            }
        }

        /// <summary>
        /// Recalculate ratio value if we have to scale image preserving original image aspect ratio.
        /// </summary>
        public void RememberRatio()
        {
            Size realSize = FrameRealSize;

            // Zero height check
            if (realSize.Height != 0)
            {
                // Example: 1200x800 gives 1.5. SetTemporaryRealSize divides width by this and
                // multiplies height by it.
                ratio = realSize.Width / realSize.Height;
            }
            else
            {
                // will not do anything anyway
                ratio = 1;
            }
        }

        /// <summary>
        /// Gets the real size of screenshot frame based either on current source
        /// bitmap size or user adjusted desired size (that means that you choose
        /// settings for frame).
        /// </summary>
        public Size FrameRealSize
        {
            get
            {
                if (frameRealSize.IsEmpty)
                {
                    // Until a size is set, the real size is the rect size in source units with no
                    // resize applied.
                    return new Size(Math.Abs(NW.X - SE.X), Math.Abs(NW.Y - SE.Y));
                }
                return frameRealSize;
            }
        }

        /// <summary>
        /// Gets the whether is size set.
        /// </summary>
        public bool IsSizeSet
        {
            get { return !frameRealSize.IsEmpty; }
        }

        /// <summary>
        /// Sets the real size in cases OnLostFocus, OnLeave, ENTER for complete 
        /// resriction of screenshot frame changes.
        /// Combines great force of Enter & OnLostFocus. Should be used it the only
        /// two instances excluding format load.
        /// </summary>
        /// <param name="newSize"></param>
        public void SetFinalNewRealSize(Size newSize)
        {
            // This path applies the size as given, only rounded. There is no ratio fitting and no
            // 1..100000 range check.
            RoundSize(ref newSize);

            // Replace frameRealSize
            frameRealSize = newSize;

            // The scales are recomputed from the new real size against the current rect before
            // listeners are told.
            CountResizeScales();
            OnPropertyChanged("FrameWidthText");
            OnPropertyChanged("FrameHeightText");
           
            ImplementSizeChanged(true);
            // This must follow CountResizeScales, because the best scale depends on
            // RealVisibleWidth and RealVisibleHeight, which include the new resize scales.
            RecountBestScale();
        }

        /// <summary>
        /// Called by Width & Height 
        /// </summary>
        /// <param name="newSize"></param>
        public void SetTemporaryRealSize(ref Size newSize, bool? saveWidth = null)
        {
            bool notLessThanOne;
            // This stays true when the ratio is not kept, so any rounded size is accepted then.
            notLessThanOne = true;

            // Round parameters
            RoundSize(ref newSize);            
            
            // Prevents from less-than-zero height and width and zero division
            if (preserveRatio)
            {
                // from width we know height, from height width
                if (saveWidth == null)
                {
                    if (ratio >= 1)
                    {
                        double temp = Math.Round(newSize.Width / ratio);
                        // This is an assignment, not a comparison. The derived side must lie
                        // within 1..100000. If it does not, notLessThanOne stays false and the
                        // whole change is dropped.
                        if (notLessThanOne = IsCorrectLength(temp))
                        {
                            newSize.Height = temp;
                        }
                    }
                    else
                    {
                        double temp = newSize.Height * ratio;
                        if (notLessThanOne = IsCorrectLength(temp))
                        {
                            newSize.Width = temp;
                        }
                    }
                    
                }
                
                // save concrete dimension
                else
                {
                    if (saveWidth == true)
                    {
                        // With ratio 1.5, a width of 900 gives a height of 600.
                        double temp = newSize.Width / ratio;
                        if (notLessThanOne = IsCorrectLength(temp))
                        {
                            newSize.Height = temp;
                        }
                    }
                    else
                    {
                        double temp = newSize.Height * ratio;
                        if (notLessThanOne = IsCorrectLength(temp))
                        {
                            newSize.Width = temp;
                        }
                    }
    
                }

            }


            // Resize if success
            if (notLessThanOne)
            {
                // Replace frameRealSize
                frameRealSize = newSize;

                // frameRealSize is assigned first because CountResizeScales reads it.
                CountResizeScales();

                // Set Text
                OnPropertyChanged("FrameWidthText");
                OnPropertyChanged("FrameHeightText");
                // Person who uses this call gets this event
                ImplementSizeChanged(false);
            }
        }

        private bool IsCorrectLength(double length)
        {
            // This is an inclusive range, in pixels, for a derived side.
            return (length >= 1 && length <= 100000);
        }

        /// <summary>
        /// Performs rounding on a given size
        /// </summary>
        /// <param name="value">Input size</param>
        private void RoundSize(ref Size value)
        {
            // Round parameters
            value.Width = Math.Round(value.Width);
            value.Height = Math.Round(value.Height);
        }

        /// <summary>
        /// Is called when any of width height changes hard
        /// </summary>
        /// <param name="hard">Whether the change is final</param>
        protected virtual void ImplementSizeChanged(bool hard)
        {
        }

        /// <summary>
        /// Used for resizing, it is impossible when Size is zero/less than zero
        /// </summary>
        /// <param name="value">Value that should be checked</param>
        protected void PreventNonPositive(ref int value)
        {
            if (value <= 0)
            {
                // Zero and negative values become 1, so later divisions by a side length never
                // divide by zero.
                value = 1;
            }
        }

        /// <summary>
        /// Overloaded twin
        /// </summary>
        /// <param name="value"></param>
        private void PreventNonPositive(ref double value)
        {
            if (value <= 0)
            {
                value = 1;
            }
        }


        /// <summary>
        /// Only RememberRatio sets this, and it starts at 0. With 0, width/ratio is infinite and
        /// height*ratio is 0, both outside the range, so no ratio-kept size applies until
        /// RememberRatio has run.
        /// </summary>
        private double ratio;

        /// <summary>
        /// Evaluates factor by which image should be scaled to let visual size be equal to real
        /// </summary>
        private void CountResizeScales()
        {
            // The fields resizeScaleX and resizeScaleY change only through ResizeScale below.
            double realWidth = frameRealSize.Width;
            double realHeight = frameRealSize.Height;
            
            // Example: a 400-wide rect with a real width of 800 gives a scale of 2.
            double x = realWidth / (Math.Abs(SE.X - NW.X));
            double y = realHeight / (Math.Abs(SE.Y - NW.Y));
            // Setting both axes through ResizeScale raises a single notification.
            ResizeScale = new Size(x, y);
        }
        #endregion

        #region Convertors

        /// <summary>
        /// Direct method for converting any real length to scaled
        /// </summary>
        /// <param name="length">The length that we want to reevaluate</param>
        /// <returns>Result of conversion</returns>
        public double RealToScaledX(double length)
        {
           // This converts a length only, with no offset: source units to on-screen pixels.
           return length * resizeScaleX * VisualScale;
        }

        /// <summary>
        /// Direct method for converting any real length to scaled
        /// </summary>
        /// <param name="length">The length that we want to reevaluate</param>
        /// <returns>Result of conversion</returns>
        public double RealToScaledY(double length)
        {
            return length * resizeScaleY * VisualScale;
        }

        /// <summary>
        /// Direct method for converting any real length to scaled, considering offset
        /// </summary>
        /// <param name="length">The length that we want to reevaluate</param>
        /// <returns>Result of conversion</returns>
        public double RealToScaledWithXoffset(double length)
        {
            // Example with NW.X 100, resizeScaleX 2 and VisualScale 0.5: 300 becomes
            // (300-100)*2*0.5 = 200.
            return (length - NW.X) * resizeScaleX * VisualScale;
        }

        /// <summary>
        /// Direct method for converting any real length to scaled, considering offset
        /// </summary>
        /// <param name="length">The length that we want to reevaluate</param>
        /// <returns>Result of conversion</returns>
        public double RealToScaledWithYoffset(double length)
        {
            return (length - NW.Y) * resizeScaleY * VisualScale;
        }

        /// <summary>
        /// Direct method for converting any real length to scaled, considering offset
        /// </summary>
        /// <param name="length">The length that we want to reevaluate</param>
        /// <returns>Result of conversion</returns>
        public double RealToScaledWithXoffsetNoResize(double length)
        {
            // This takes a value already in resized units, so NW is resized before subtracting.
            // 600 becomes (600-100*2)*0.5 = 200, the same point as above.
            return (length - NW.X * resizeScaleX) * VisualScale;
        }

        /// <summary>
        /// Direct method for converting any real length to scaled, considering offset
        /// </summary>
        /// <param name="length">The length that we want to reevaluate</param>
        /// <returns>Result of conversion</returns>
        public double RealToScaledWithYoffsetNoResize(double length)
        {
            return (length - NW.Y * resizeScaleY) * VisualScale;
        }

        /// <summary>
        /// Direct method for converting any real length to scaled, considering offset
        /// </summary>
        /// <param name="length">The length that we want to reevaluate</param>
        /// <returns>Result of conversion</returns>
        public double RealToScaledNoResize(double length)
        {
            // Only the zoom is applied, so the length must already be in resized units.
            return length * VisualScale;
        }

        /// <summary>
        /// Direct method for converting real point to scaled
        /// </summary>
        /// <param name="source">Original point</param>
        /// <param name="result">Result</param>
        public void RealToScaled(Point source, ref Point result)
        {
            result.X = RealToScaledX(source.X);
            result.Y = RealToScaledY(source.Y);
        }

        public void RealToScaledWithOffset(Point source, ref Point result)
        {
            result.X = RealToScaledWithXoffset(source.X);
            result.Y = RealToScaledWithYoffset(source.Y);
        }

        public void RealToScaledWithOffsetNoResize(Point source, ref Point result)
        {
            result.X = RealToScaledWithXoffsetNoResize(source.X);
            result.Y = RealToScaledWithYoffsetNoResize(source.Y);
        }

        public void RealToScaledNoResize(Point source, ref Point result)
        {
            result.X = RealToScaledNoResize(source.X);
            result.Y = RealToScaledNoResize(source.Y);
        }

        
        /// <summary>
        /// Direct method for converting real point to scaled,
        /// I agree, it's lame. Dont know how to make it in another way,
        /// besides overloading is not permitted.
        /// </summary>
        /// <param name="source">Original point</param>
        public Point RealToScaled(Point source)
        {
            Point result = new Point();
            RealToScaled(source, ref result);
            return result;
        }

        /// <summary>
        /// Scaled offset differs from ordinary offset as it is always negative,
        /// because it displaces image from canvas zero position
        /// </summary>
        public double ScaledXoffset
        {
            // With NW.X 100, resizeScaleX 2 and VisualScale 0.5, this is -100.
            get { return Xoffset * resizeScaleX * VisualScale; }
        }

        /// <summary>
        /// Scaled offset differs from ordinary offset as it is always negative,
        /// because it displaces image from canvas zero position
        /// </summary>
        public double ScaledYoffset
        {
            get { return Yoffset * resizeScaleY * VisualScale; }
        }



        /// <summary>
        /// Converts scaled length to real on X axis
        /// </summary>
        /// <param name="length">That should be converted</param>
        /// <returns>Real length</returns>
        public double ScaledToRealX(double length)
        {
            double result = length;
            // With a zero scale, the length is returned unchanged rather than divided by zero.
            if (VisualScale != 0 && resizeScaleX != 0)
            {
                result = length / resizeScaleX / VisualScale;
            }
            return result;
        }

        /// <summary>
        /// Converts scaled length to real on Y axis
        /// </summary>
        /// <param name="length">That should be converted</param>
        /// <returns>Real length</returns>
        public double ScaledToRealY(double length)
        {
            double result = length;
            if (VisualScale != 0 && resizeScaleY != 0)
            {
                result = length / resizeScaleY / VisualScale;
            }
            return result;
        }

        /// <summary>
        /// Converter point-based method for Scaled-to-Real
        /// </summary>
        /// <param name="source">Input point</param>
        /// <param name="result">Reason of running all this</param>
        public void ScaledToReal(Point source, ref Point result)
        {
            // This is the inverse of RealToScaledWithOffset. With resizeScaleX 2, VisualScale 0.5
            // and NW.X 100, 200 becomes 200/2/0.5 + 100 = 300.
            result.X = ScaledToRealX(source.X) + NW.X;
            result.Y = ScaledToRealY(source.Y) + NW.Y;
        }

        /// <summary>
        /// Direct method for converting scaled point to real,
        /// </summary>
        /// <param name="source">Original point</param>
        public Point ScaledToReal(Point source)
        {
            Point result = new Point();
            ScaledToReal(source, ref result);
            return result;
        }
        #endregion

    }
}
