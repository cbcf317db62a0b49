/*
 * Draws selection frames and text cursors for any number of callers, each identified by a sender
 * object that serves as a dictionary key. Positions are converted to layer positions through
 * delegates that Frame binds to its viewport's conversion methods. A frame is a white rectangle
 * with a dashed black one over it, created on first SetFrame and removed by ReleaseFrame.
 * SetOffset shifts a frame through a render transform until ReleaseOffset drops it. A cursor must
 * be made with CreateCursor before ShowCursor can place it; HideCursor keeps its rectangles for
 * reuse, and ReleaseCursor removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garsatra.Editor.Controller;
using Garsatra.Editor.View;
using Garsatra.Logs;

namespace Garsatra.Editor.View.ProjectorComponents
{
    /// <summary>
    /// Draws selection frames and text cursors for each sender object, keeping one set of
    /// rectangles per sender.
    /// </summary>
    public class MarkersLayer: LayerWithScaleOffset
    {
        /// <summary>
        /// Point converters write into a ref result so the stored scaledStart and scaledEnd points
        /// can be reused.
        /// </summary>
        public delegate void RealToScaledPointConverter(Point source, ref Point result);
        /// <summary>
        /// Converts a single length or coordinate; SetOffset uses the generic pair for its drag
        /// deltas.
        /// </summary>
        public delegate double RealToScaledValueConverter(double length);

        /// <summary>
        /// SetFrame converts through convOffset, while SetFrameNoResize and ShowCursor both use
        /// convOffsetNoResize.
        /// </summary>
        RealToScaledPointConverter convOffset;
        RealToScaledPointConverter convOffsetNoResize;
        RealToScaledValueConverter convXoffset;
        RealToScaledValueConverter convYoffset;
        RealToScaledValueConverter convXgeneric;
        RealToScaledValueConverter convYgeneric;

        /// <summary>
        /// Scratch points that are overwritten on every SetFrame or SetFrameNoResize call; their
        /// values matter only within that call.
        /// </summary>
        Point scaledStart;
        Point scaledEnd;

        /// <summary>
        /// Each sender owns at most one rectangle in each dictionary, and every stored rectangle is
        /// also in Children, so removal must take it out of both.
        /// </summary>
        Dictionary<Object, Rectangle> whiteRectangles = new Dictionary<object, Rectangle>();
        Dictionary<Object, Rectangle> dashedRectangles = new Dictionary<object, Rectangle>();
        Dictionary<Object, Rectangle> cursorOutlines = new Dictionary<object, Rectangle>();
        Dictionary<Object, Rectangle> cursorMain = new Dictionary<object, Rectangle>();

        /// <summary>
        /// Scratch points for ShowCursor, filled by the no-resize converter on each call.
        /// </summary>
        Point curTop = new Point();
        Point curBottom = new Point();


        /// <summary>
        /// Only stores the delegates; no rectangles exist until SetFrame, SetFrameNoResize or
        /// CreateCursor is first called.
        /// </summary>
        public MarkersLayer
            (RealToScaledPointConverter pointConverter, 
            RealToScaledValueConverter Xconverter, 
            RealToScaledValueConverter Yconverter, 
            RealToScaledValueConverter XconverterWithOffset, 
            RealToScaledValueConverter YconverterWithOffset,
            RealToScaledPointConverter pointConverterNoResize)
        {
            this.convOffset = pointConverter;
            this.convXgeneric = Xconverter;
            this.convYgeneric = Yconverter;
            this.convXoffset = XconverterWithOffset;
            this.convYoffset = YconverterWithOffset;
            this.convOffsetNoResize = pointConverterNoResize;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Creates or updates the two frame rectangles for a sender at the scaled positions; start
        /// and end may be given in any order.
        /// </summary>
        public void SetFrame(Object sender, Point start, Point end)
        {
            // Each call overwrites the shared scratch fields in place, so no new Point is built
            // per update.
            convOffset.Invoke(start, ref scaledStart);
            convOffset.Invoke(end, ref scaledEnd);

            // Now get the rectangles
            Rectangle whiteFrame = null;
            Rectangle dashedFrame = null;

			// Lookup uses the sender's Equals and GetHashCode, and a null sender makes ContainsKey
			// throw; creating a rectangle also adds it to Children, so a sender's first call both
			// registers and shows its frame.
			if (whiteRectangles.ContainsKey(sender))
            {
                whiteFrame = whiteRectangles[sender];
            }
            else
            {
                whiteFrame = CreateWhiteFrame();
                whiteRectangles[sender] = whiteFrame;
            }


            // The dashed frame is created after the white one, so it comes later in Children and
            // paints over it.
            if (dashedRectangles.ContainsKey(sender))
            {
                dashedFrame = dashedRectangles[sender];
            }
            else
            {
                dashedFrame = CreateDashedFrame();
                dashedRectangles[sender] = dashedFrame;
            }

            // Normalizing the corners keeps widths positive when the drag runs up or to the left.
            double left = Math.Min(scaledStart.X, scaledEnd.X);
            double right = Math.Max(scaledStart.X, scaledEnd.X);
            double top = Math.Min(scaledStart.Y, scaledEnd.Y);
            double bottom = Math.Max(scaledStart.Y, scaledEnd.Y);

            // Example: scaled start (50,40) and end (10,10) give left 10, top 10, and a 40 by 30
            // frame.
            whiteFrame.Width = right - left;
            whiteFrame.Height = bottom - top;
            Canvas.SetLeft(whiteFrame, left);
            Canvas.SetTop(whiteFrame, top);

            dashedFrame.Width = right - left;
            dashedFrame.Height = bottom - top;
            Canvas.SetLeft(dashedFrame, left);
            Canvas.SetTop(dashedFrame, top);
        }


        /// <summary>
        /// Same as SetFrame but converts without the resize factor.
        /// </summary>
        public void SetFrameNoResize(Object sender, Point start, Point end)
        {
            // This method shares its dictionaries with SetFrame, so a sender moves the same
            // rectangle pair whichever method it calls.
            convOffsetNoResize.Invoke(start, ref scaledStart);
            convOffsetNoResize.Invoke(end, ref scaledEnd);

            // Now get the rectangles
            Rectangle whiteFrame = null;
            Rectangle dashedFrame = null;

			if (whiteRectangles.ContainsKey(sender))
            {
                whiteFrame = whiteRectangles[sender];
            }
            else
            {
                whiteFrame = CreateWhiteFrame();
                whiteRectangles[sender] = whiteFrame;
            }


            if (dashedRectangles.ContainsKey(sender))
            {
                dashedFrame = dashedRectangles[sender];
            }
            else
            {
                dashedFrame = CreateDashedFrame();
                dashedRectangles[sender] = dashedFrame;
            }

            // Corners are normalized as in SetFrame, so the drag may run in any direction.
            double left = Math.Min(scaledStart.X, scaledEnd.X);
            double right = Math.Max(scaledStart.X, scaledEnd.X);
            double top = Math.Min(scaledStart.Y, scaledEnd.Y);
            double bottom = Math.Max(scaledStart.Y, scaledEnd.Y);

            whiteFrame.Width = right - left;
            whiteFrame.Height = bottom - top;
            Canvas.SetLeft(whiteFrame, left);
            Canvas.SetTop(whiteFrame, top);

            dashedFrame.Width = right - left;
            dashedFrame.Height = bottom - top;
            Canvas.SetLeft(dashedFrame, left);
            Canvas.SetTop(dashedFrame, top);
        }

        private Rectangle CreateWhiteFrame()
        {
            Rectangle rv = new Rectangle();
            // Snapping and aliased edges keep the 1-pixel stroke on whole device pixels instead of
            // blurring it across two.
            rv.SnapsToDevicePixels = true;
            rv.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
            rv.StrokeThickness = 1;
            rv.Stroke = Brushes.White;
            Children.Add(rv);

            return rv;
        }

        /// <summary>
        /// Its size matches the white frame's, so the two strokes fall on the same pixels.
        /// </summary>
        private Rectangle CreateDashedFrame()
        {
            Rectangle rv = new Rectangle();
            rv.SnapsToDevicePixels = true;
            rv.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
            rv.StrokeThickness = 1;
            rv.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            // A black 4-on, 4-off dash over the white frame keeps the outline visible on both
            // light and dark pixels.
            rv.StrokeDashArray = new DoubleCollection(new double[]{4, 4});
            Children.Add(rv);

            return rv;
        }

        /// <summary>
        /// Does nothing for a sender with no frame.
        /// </summary>
        public void ReleaseFrame(Object sender)
        {
            // Each rectangle is checked on its own, so a sender that has only one of the pair
            // still loses it.
            if (whiteRectangles.ContainsKey(sender))
            {
                DeleteWhiteRectangle(sender);
            }

            if (dashedRectangles.ContainsKey(sender))
            {
                DeleteDashedRectangle(sender);
            }
        }

        private void DeleteWhiteRectangle(object key)
        {
            // Errors are logged and not rethrown, so a failed removal leaves the caller running;
            // the rectangle leaves Children before its dictionary entry.
            try
            {
                Rectangle rectangle = whiteRectangles[key];
                Children.Remove(rectangle);
                whiteRectangles.Remove(key);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("FrontStage.DeleteWhiteRectangle", ex);
            }
        }

        private void DeleteDashedRectangle(object key)
        {
            // Mirrors DeleteWhiteRectangle for the dashed dictionary; failures are logged the same
            // way.
            try
            {
                Rectangle rectangle = dashedRectangles[key];
                Children.Remove(rectangle);
                dashedRectangles.Remove(key);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("FrontStage.DeleteDashedRectangle", ex);
            }
        }

        /// <summary>
        /// Moves a sender's frame by a delta scaled without offset; both rectangles share one
        /// transform.
        /// </summary>
        public void SetOffset(Object sender, double dx, double dy)
        {          
            // Each call replaces the earlier transform instead of adding to it: two calls with dx
            // 5 leave the shift at convXgeneric(5), not twice that. A sender with no frame gets no
            // transform.
            TranslateTransform transform = new TranslateTransform(convXgeneric(dx), convYgeneric(dy));

            if (whiteRectangles.ContainsKey(sender))
            {
                Rectangle whiteRectangle = whiteRectangles[sender];
                whiteRectangle.RenderTransform = transform;
            }

            if (dashedRectangles.ContainsKey(sender))
            {
                Rectangle dashedRectangle = dashedRectangles[sender];
                dashedRectangle.RenderTransform = transform;
            }
        }

        /// <summary>
        /// Dropping the render transform puts the frame back at its SetFrame position.
        /// </summary>
        public void ReleaseOffset(Object sender)
        {
			// The dictionary entries stay, so a later SetFrame or SetOffset reuses the same
			// rectangles.
			if (whiteRectangles.ContainsKey(sender))
            {
                Rectangle whiteRectangle = whiteRectangles[sender];
                whiteRectangle.RenderTransform = null;
            }

            if (dashedRectangles.ContainsKey(sender))
            {
                Rectangle dashedRectangle = dashedRectangles[sender];
                dashedRectangle.RenderTransform = null;
            }
        }

        /// <summary>
        /// Cursor rectangles start hidden and are created only once for each sender.
        /// </summary>
        public void CreateCursor(Object sender)
        {
            // Repeated calls keep the existing rectangles, so creating a cursor twice adds nothing
            // to Children.
            if (!cursorOutlines.ContainsKey(sender))
            {
                cursorOutlines[sender] = CreateCursorOutline();
            }

            if (!cursorMain.ContainsKey(sender))
            {
                cursorMain[sender] = CreateCursorMain();
            }
        }

        private Rectangle CreateCursorOutline()
        {
            // The 3-pixel white outline is created before the 1-pixel black line, so the line
            // paints on top and keeps a white border on either side.
            return CreateCursorRectangle(3, Brushes.White);
        }

        private Rectangle CreateCursorMain()
        {
            return CreateCursorRectangle(1, Brushes.Black);
        }

        /// <summary>
        /// Only the stroke and visibility are set here; ShowCursor supplies position and height.
        /// </summary>
        private Rectangle CreateCursorRectangle(double thickness, Brush color)
        {
            Rectangle rv = new Rectangle();
            rv.SnapsToDevicePixels = true;
            rv.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
            rv.StrokeThickness = thickness;
            rv.Stroke = color;
            // Hidden until ShowCursor has positioned it, so no cursor appears at the canvas
            // origin.
            rv.Visibility = Visibility.Hidden;
            Children.Add(rv);

            return rv;
        }

        public void ReleaseCursor(Object sender)
        {
            // Each dictionary is handled on its own, so a sender that has only one cursor
            // rectangle still loses it.
            RemoveRect(sender, cursorOutlines);
            RemoveRect(sender, cursorMain);
        }

        private void RemoveRect(Object sender, Dictionary<Object, Rectangle> dic)
        {
            try
            {
                // Unlike ReleaseFrame, the key check happens inside the try, so a missing sender
                // simply does nothing.
                if (dic.ContainsKey(sender))
                {
                    Rectangle rect = dic[sender];
                    Children.Remove(rect);
                    dic.Remove(sender);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("MarkersLayer.RemoveRect", ex);
            }
        }

        /// <summary>
        /// Does nothing unless both rectangles exist for the sender; the outline is 1 pixel larger
        /// on each side, so a 10-high cursor gets a 12-high outline.
        /// </summary>
        public void ShowCursor(Object sender, Point top, Point bottom)
        {
            try
            {
                // Both rectangles must exist, so ShowCursor silently does nothing until
                // CreateCursor has run for this sender.
                if (cursorOutlines.ContainsKey(sender) && cursorMain.ContainsKey(sender))
                {
                    // Cursors are placed without the resize factor, like SetFrameNoResize and
                    // unlike SetFrame.
                    convOffsetNoResize(top, ref curTop);
                    convOffsetNoResize(bottom, ref curBottom);

                    Rectangle cursorMainRect = cursorMain[sender];
                    Canvas.SetLeft(cursorMainRect, curTop.X);
                    Canvas.SetTop(cursorMainRect, curTop.Y);
                    // The height is the vertical distance between the two converted points,
                    // whichever one is higher.
                    cursorMainRect.Height = Math.Abs(curBottom.Y - curTop.Y);


                    Rectangle cursorOutlineRect = cursorOutlines[sender];
                    Canvas.SetLeft(cursorOutlineRect, curTop.X - 1);
                    Canvas.SetTop(cursorOutlineRect, curTop.Y - 1);
                    cursorOutlineRect.Height = Math.Abs(curBottom.Y - curTop.Y) + 2;

                    // Visibility is set last, after both rectangles have been positioned.
                    cursorMainRect.Visibility = Visibility.Visible;
                    cursorOutlineRect.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("MarkersLayer.ShowCursor", ex);
            }
        }
        
        /// <summary>
        /// Hiding keeps the rectangles in Children and in the dictionaries, so the next ShowCursor
        /// reuses them; ReleaseCursor is what removes them.
        /// </summary>
        public void HideCursor(Object sender)
        {
            if (cursorMain.ContainsKey(sender))
            {
                Rectangle cursorMainRect = cursorMain[sender];
                cursorMainRect.Visibility = Visibility.Hidden;
            }

            if (cursorOutlines.ContainsKey(sender))
            {
                Rectangle cursorOutlineRect = cursorOutlines[sender];
                cursorOutlineRect.Visibility = Visibility.Hidden;
            }
        }
    }
}
