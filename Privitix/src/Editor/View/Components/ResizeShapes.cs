/*
 * Lets the user resize the editor frame by dragging four corner markers, with a ResizeForm placed
 * on the projector canvas beside or over the frame. The constructor seeds newSize from the frame's
 * real size, adds the form, builds the markers, then positions the markers and the form. Each
 * marker drag calls one corner callback, which recomputes newSize from the delta and passes it to
 * the frame as a temporary size. Viewport changes move the markers back onto the frame's corners
 * and reposition the form. Dispose must be called to detach both event handlers, remove the form
 * and release the markers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Garsatra.Editor.Controller;
using Garsatra.Editor.View.ProjectorComponents;

namespace Garsatra.Editor.View.Components
{
    public class ResizeShapes : IDisposable
    {
        private EditorController context;
        private MarkersLayer markersLayer;
        ResizeMarker NW;
        ResizeMarker NE;
        ResizeMarker SW;
        ResizeMarker SE;
        ResizeForm rform;
        private EventHandler handler;
        /// <summary>
        /// Proposed real size of the frame. It starts as the frame's real size, and the corner
        /// callbacks overwrite it in place through SetSize before handing it to the frame.
        /// </summary>
        public Size newSize;
        /// <summary>
        /// VisualScale at the moment the markers were built, which DragFactor compares with the
        /// current scale.
        /// </summary>
        private double markerScale;
        
        /// <summary>
        /// Delegates returned through out by each ResizeMarker constructor; SetPositions calls them
        /// to move the markers.
        /// </summary>
        private ResizeMarker.MarkerPositionSetter NWsetter;
        private ResizeMarker.MarkerPositionSetter NEsetter;
        private ResizeMarker.MarkerPositionSetter SWsetter;
        private ResizeMarker.MarkerPositionSetter SEsetter;
        
        public ResizeShapes(MarkersLayer theMarkersLayer, EditorController controller, EventHandler okhandler)
        {
            this.context = controller;
            this.markersLayer = theMarkersLayer;

            controller.frame.ViewportGeometryChanged += Handle_frame_ViewportGeometryChanged;

            this.newSize = controller.frame.FrameRealSize;
            
            this.handler = okhandler;
            rform = new ResizeForm(controller, okhandler);
            context.projector.Children.Add(rform);
            context.projector.SizeChanged += Handle_projector_SizeChanged;

            CreateMarkers();
            SetPositions();

            this.SetRFormPosition();
        }

        void Handle_frame_ViewportGeometryChanged(object sender, ViewportEventArgs e)
        {
            this.SetPositions();

            this.SetRFormPosition();
        }
        
        void Handle_projector_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            this.SetRFormPosition();
        }
        
        /// <summary>
        /// Every marker gets the same ratio, 1 / VisualScale, in both axes, fixed at creation;
        /// later zoom changes are compensated in DragFactor rather than by rebuilding the markers.
        /// </summary>
        void CreateMarkers()
        {
            this.markerScale = context.frame.VisualScale;
            var xRatio = 1.0 / context.frame.VisualScale;
            var yRatio = 1.0 / context.frame.VisualScale;

            this.NW = new ResizeMarker(context.markersLayer, context.projector, context, CallbackNW,
                                       out this.NWsetter, System.Windows.Input.Cursors.SizeNWSE,
                                       xRatio, yRatio);
            this.NE = new ResizeMarker(context.markersLayer, context.projector, context, CallbackNE,
                                       out this.NEsetter, System.Windows.Input.Cursors.SizeNESW,
                                       xRatio, yRatio);
            this.SW = new ResizeMarker(context.markersLayer, context.projector, context, CallbackSW,
                                       out this.SWsetter, System.Windows.Input.Cursors.SizeNESW,
                                       xRatio, yRatio);
            this.SE = new ResizeMarker(context.markersLayer, context.projector, context, CallbackSE,
                                       out this.SEsetter, System.Windows.Input.Cursors.SizeNWSE,
                                       xRatio, yRatio);
        }
        
        /// <summary>
        /// Dragging the top-left corner left or up (negative dx, dy) grows the frame, so both
        /// deltas are subtracted; the other callbacks flip the sign on each axis where their corner
        /// sits on the far edge.
        /// </summary>
        void CallbackNW(double dx, double dy, Size size)
        {
            this.SetSize(size.Width - dx * DragFactor(), size.Height - dy * DragFactor(), ref this.newSize);
            context.frame.SetTemporaryRealSize(ref this.newSize);
        }

        /// <summary>
        /// Clamps each dimension to at least 1. Example: width 100 dragged with dx 150 at factor 1
        /// gives -50, which is stored as 1.
        /// </summary>
        void SetSize(double width, double height, ref Size size)
        {
            size.Width = width >= 1.0 ? width : 1.0;
            size.Height = height >= 1.0 ? height : 1.0;
        }

        /// <summary>
        /// Converts a delta made with the markers' creation-time ratio to the current scale.
        /// </summary>
        private double DragFactor()
        {
            // Example: markers built at VisualScale 2 with a current scale of 4 give a factor of
            // 0.5, halving each delta.
            return this.markerScale / context.frame.VisualScale;
        }

        void CallbackNE(double dx, double dy, Size size)
        {
            this.SetSize(size.Width + dx * DragFactor(), size.Height - dy * DragFactor(), ref this.newSize);
            context.frame.SetTemporaryRealSize(ref this.newSize);
        }

        void CallbackSW(double dx, double dy, Size size)
        {
            this.SetSize(size.Width - dx * DragFactor(), size.Height + dy * DragFactor(), ref this.newSize);
            context.frame.SetTemporaryRealSize(ref this.newSize);
        }

        void CallbackSE(double dx, double dy, Size size)
        {
            this.SetSize(size.Width + dx * DragFactor(), size.Height + dy * DragFactor(), ref this.newSize);
            context.frame.SetTemporaryRealSize(ref this.newSize);
        }
        
        
        /// <summary>
        /// Puts each marker on its corner of the frame's current rectangle, in the coordinates
        /// GetCurrentRect returns.
        /// </summary>
        public void SetPositions()
        {
            var rect = context.frame.GetCurrentRect();
            
            var top = rect.Top;
            var left = rect.Left;
            var width = rect.Width;
            var height = rect.Height;

            NWsetter(left, top);
            NEsetter(left + width, top);
            SWsetter(left, top + height);
            SEsetter(left + width, top + height);
        }
        


        /// <summary>
        /// The handlers are detached first, so no viewport or size change reaches the form after it
        /// leaves the canvas; then the form is removed, drops the handler passed as okhandler, and
        /// all four markers are released.
        /// </summary>
        public void Dispose()
        {
            context.frame.ViewportGeometryChanged -= Handle_frame_ViewportGeometryChanged;

            context.projector.SizeChanged -= Handle_projector_SizeChanged;

            context.projector.Children.Remove(rform);
            rform.FreeHandler(this.handler);
            DisposeMarkers();
        }

        void DisposeMarkers()
        {
            this.NW.ReleaseMarker();
            this.NE.ReleaseMarker();
            this.SW.ReleaseMarker();
            this.SE.ReleaseMarker();
        }



        void SetRFormPosition()
        {
            var rect = context.frame.GetCurrentRect();
            // The frame's real size is converted to scaled units before it is compared with the
            // form; the frame only counts as fitting with at least 50 units to spare on that axis.
            var width = context.frame.RealToScaledX(rect.Width);
            var height = context.frame.RealToScaledY(rect.Height);
            var fitX = width >= this.rform.Width + 50;
            var fitY = height >= this.rform.Height + 50;
            double canvasX, canvasY;
            // Too short: the form is centered horizontally, 10 units above a frame of that height
            // centered in the projector. Example: projector 800x600, form 200x100, frame 400x120
            // gives 120 < 150, so x = 300 and y = (600-120)/2 - 100 - 10 = 130.
            if (!fitY)
            {
                canvasX = (context.projector.ActualWidth - this.rform.Width)/2;
                canvasY = (context.projector.ActualHeight - height)/2 - this.rform.Height - 10;
            }
            else if (!fitX)
            {
                // Tall enough but too narrow: the form goes 10 units left of a horizontally
                // centered frame, vertically centered in the projector.
                canvasX = (context.projector.ActualWidth - width)/2 - this.rform.Width - 10;
                canvasY = (context.projector.ActualHeight - this.rform.Height)/2;
            }
            else
            {
                // Room on both axes: the form is centered in the projector.
                canvasX = (context.projector.ActualWidth - this.rform.Width)/2;
                canvasY = (context.projector.ActualHeight - this.rform.Height)/2;
            }
            Canvas.SetLeft(this.rform, canvasX);
            Canvas.SetTop(this.rform, canvasY);
        }
    }
}
