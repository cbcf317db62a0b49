/*
 * A 12×12 draggable handle on a parent canvas whose position is stored in real frame coordinates.
 * It is redrawn through the frame's scaling whenever the viewport geometry changes. The
 * constructor adds the marker to the parent, returns SetPosition through the out delegate so the
 * owner can move it, and subscribes to ViewportGeometryChanged; ReleaseMarker undoes both. While
 * dragging, pointer movement measured against positionHolder becomes scaled deltas. These go to
 * the resize setter together with the frame size captured at mouse down, and endActions runs on
 * release.
 */
using Garsatra.Editor.Controller;
using Garsatra.Editor.View.ProjectorComponents;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garsatra.Editor.View.Components
{
    public class ResizeMarker: Canvas
    {
        public delegate void ResizePositionSetter(double dx, double dy, Size currentSize);
        public delegate void MarkerPositionSetter(double left, double top);
        public delegate void ExtraActions();

        EditorController context;
        /// <summary>
        /// Half sizes give a 12 px square and are subtracted when positioning, so the marker is
        /// centred on its point.
        /// </summary>
        double halfWidth = 6;
        double halfHeight = 6;
        ResizePositionSetter rsetter;
        UIElement uielement;
        ExtraActions endActions;
        Canvas parent;
        double realLeft;
        double realTop;
        bool isCaptured;
        bool isDragging;
        Point rememberedPosition;
        Size originalSize;
        double rememberedScaleFactorX;
        double rememberedScaleFactorY;

        /// <summary>
        /// The scale factors are fixed at construction and are not refreshed when the viewport
        /// changes.
        /// </summary>
        public ResizeMarker(Canvas iparent, UIElement positionHolder, EditorController icontroller, ResizePositionSetter resizeSetter, out MarkerPositionSetter markerSetter, Cursor cursor, double remScX, double remScY, ExtraActions endAct = null)
        {
            parent = iparent;
            parent.Children.Add(this);
            CreateBackground();
            rsetter = resizeSetter;
            markerSetter = new MarkerPositionSetter(SetPosition);
            uielement = positionHolder;
            Cursor = cursor;
            context = icontroller;
            endActions = endAct;
            rememberedScaleFactorX = remScX;
            rememberedScaleFactorY = remScY;
            context.frame.ViewportGeometryChanged += Handle_FrameGeometryChanged;
        }

        public void ReleaseMarker()
        {
            context.frame.ViewportGeometryChanged -= Handle_FrameGeometryChanged;
            parent.Children.Remove(this);
        }

        void CreateBackground()
        {
            Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Images/markerActive.png")));
            Width = halfWidth * 2;
            Height = halfHeight * 2;
        }

        public void SetPosition(double left, double top)
        {
            // Real coordinates are kept so the marker can be re-projected after zoom or pan.
            // Example: if the frame maps real X 100 to scaled 80, Left becomes 74, centring the 12
            // px marker on 80.
            realLeft = left;
            realTop = top;
            SetLeft(this, context.frame.RealToScaledWithXoffset(realLeft) - halfWidth);
            SetTop(this, context.frame.RealToScaledWithYoffset(realTop) - halfHeight);
        }

        public void Handle_FrameGeometryChanged(object sender, ViewportEventArgs args)
        {
            SetPosition(realLeft, realTop);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                isDragging = true;
                // Capture keeps move and up events coming while the pointer leaves the small
                // marker. The result is stored so release is attempted only if capture was taken.
                isCaptured = CaptureMouse();
                rememberedPosition = e.GetPosition(uielement);
                // The size at press time is passed on every move, and the delta is always measured
                // from the press point. The setter therefore computes from the starting state
                // instead of accumulating steps.
                originalSize = context.frame.FrameRealSize;
            }

            // Marked handled for any button, so the press does not bubble to the canvas beneath.
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (isDragging)
            {
                var newPoint = e.GetPosition(uielement);
                // Example: the pointer moves 10 px right with rememberedScaleFactorX 1.5, giving
                // scaledDx = 2 × 10 × 1.5 = 30.
                var scaledDx = 2 * (newPoint.X - rememberedPosition.X) * rememberedScaleFactorX;
                var scaledDy = 2 * (newPoint.Y - rememberedPosition.Y) * rememberedScaleFactorY;
                rsetter(scaledDx, scaledDy, originalSize);
            }

            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (isDragging)
            {
                var newPoint = e.GetPosition(uielement);
                // The delta is recomputed at release, so the final pointer position counts even if
                // no move event followed it.
                var scaledDx = 2 * (newPoint.X - rememberedPosition.X) * rememberedScaleFactorX;
                var scaledDy = 2 * (newPoint.Y - rememberedPosition.Y) * rememberedScaleFactorY;
                rsetter(scaledDx, scaledDy, originalSize);
                if (endActions != null)
                {
                    endActions();
                }
            }

            if (isCaptured)
            {
                ReleaseMouseCapture();
            }

            // Both flags are reset on every mouse up, whether or not a drag was in progress.
            isDragging = isCaptured = false;

            e.Handled = true;
        }
    }
}
