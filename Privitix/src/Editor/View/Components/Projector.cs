/*
 * Shows a screenshot in a WPF editing surface and manages the cursors and drag handles used on it.
 * Projector hosts a Frame for the image and binds two external scrollbars to a ProjectorScrolls
 * object. It draws a fading shadow around the viewport and reports on each mouse move whether the
 * pointer is over a shape. CursorShape picks a system or resource cursor from a CursorType and a
 * length converted to pixels, raising CursorChanged when either changes. EditorCursor draws two
 * ellipses that follow the mouse, and Marker is a draggable handle that feeds real coordinates to
 * a shape and records an undoable geometry change. SetImage creates the frame and scroll model
 * that SetScrolls binds to and that OnMouseMove dereferences.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using Garsatra.Editor.Shapes;
using Garsatra.Editor.Commands;
using Garsatra.Editor.Controller;
using Garsatra.Editor.Controller.Commands;
using Garsatra.Measure;
using Garsatra.Editor.View;
using Garsatra.Editor.View.ProjectorComponents;
using System.Windows.Media.TextFormatting;
using Garsatra.SystemTools;
using Shape = Garsatra.Editor.Shapes.Shape;
using Frame = Garsatra.Editor.View.ProjectorComponents.Frame;

namespace Garsatra.Editor.View.Components
{
    /// <summary>
    /// Maps a CursorType to one of four cursors; the round and double-round choices are swapped by
    /// SetNewLength according to a pixel size.
    /// </summary>
    public class CursorShape
    {
        private CursorType curType;

        /// <summary>
        /// Built once per process from resources and shared by every instance; the number in each
        /// name matches the pixel threshold that selects it in SetNewLength.
        /// </summary>
        private static Cursor cursor4 = CursorHelper.CreateCursor(Garsatra.Properties.Resources.cur4, 16, 16);
        private static Cursor cursor6 = CursorHelper.CreateCursor(Garsatra.Properties.Resources.cur6, 16, 16);
        private static Cursor cursor8 = CursorHelper.CreateCursor(Garsatra.Properties.Resources.cur8, 16, 16);
        private static Cursor cursor10 = CursorHelper.CreateCursor(Garsatra.Properties.Resources.cur10, 16, 16);
        private static Cursor cursor12 = CursorHelper.CreateCursor(Garsatra.Properties.Resources.cur12, 16, 16);
        private static Cursor cursor14 = CursorHelper.CreateCursor(Garsatra.Properties.Resources.cur14, 16, 16);
        private static Cursor cursor16 = CursorHelper.CreateCursor(Garsatra.Properties.Resources.cur16, 16, 16);
        private static Cursor cursor20 = CursorHelper.CreateCursor(Garsatra.Properties.Resources.cur20, 16, 16);
        private static Cursor cursor24 = CursorHelper.CreateCursor(Garsatra.Properties.Resources.cur24, 16, 16);
        private static Cursor cursor28 = CursorHelper.CreateCursor(Garsatra.Properties.Resources.cur28, 16, 16);

        /// <summary>
        /// These defaults equal the pair SetNewLength picks for 7–8 pixels and above 14 pixels, so
        /// an instance behaves the same before any SetNewLength call.
        /// </summary>
        private Cursor roundCursor = cursor8;
        private Cursor doubleRoundCursor = cursor16;
        private Cursor textCursor = Cursors.IBeam;
        private Cursor customCursor = Cursors.Arrow;

        /// <summary>
        /// Remembers the last cursor returned, so a CursorType without a case in CurrentCursor gets
        /// the previous choice back.
        /// </summary>
        private Cursor current;

        private EventHandler<EventArgs> eb;

        /// <summary>
        /// Lock-free add and remove: read the delegate, build the combined or reduced one, and swap
        /// it in only if no other thread replaced eb meanwhile, retrying otherwise.
        /// </summary>
        public event EventHandler<EventArgs> CursorChanged
        {
            add
            {
                EventHandler<EventArgs> handler = eb;
                EventHandler<EventArgs> tmp;
                do
                {
                    tmp = handler;
                    EventHandler<EventArgs> tmp2 = (EventHandler<EventArgs>)Delegate.Combine(tmp, value);
                    // CompareExchange returns the value it found in eb, which equals tmp only when
                    // the swap succeeded, ending the loop.
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref eb, tmp2, tmp);
                }
                while (handler != tmp);
            }
            remove
            {
                EventHandler<EventArgs> handler = eb;
                EventHandler<EventArgs> tmp;
                do
                {
                    tmp = handler;
                    EventHandler<EventArgs> tmp2 = (EventHandler<EventArgs>)Delegate.Remove(tmp, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref eb, tmp2, tmp);
                }
                while (handler != tmp);
            }
        }

        /// <summary>
        /// Does nothing when no handler is subscribed; otherwise sends this instance with empty
        /// arguments.
        /// </summary>
        private void RaiseCursorChanged()
        {
            if (eb != null)
                eb(this, EventArgs.Empty);
        }

        public CursorShape()
        {
            current = textCursor;
        }

        /// <summary>
        /// The length is converted to pixels and rounded, then matched to the first threshold that
        /// holds. For example, 5.4 px rounds to 5 and selects cursor6 and cursor12, and zero or
        /// negative lengths select cursor4. Above 14 px it falls back to cursor8 and cursor16. The
        /// double-round cursor is twice the round one in every branch except that fallback.
        /// </summary>
        public void SetNewLength(double length)
        {
            var cX = (int)Math.Round(MeasuresProvider.FromUnitsToPixelsX(length));
            if (cX <= 4)
            {
                roundCursor = cursor4;
                doubleRoundCursor = cursor8;
            }
            else if (cX <= 6)
            {
                roundCursor = cursor6;
                doubleRoundCursor = cursor12;
            }
            else if (cX <= 8)
            {
                roundCursor = cursor8;
                doubleRoundCursor = cursor16;
            }
            else if (cX <= 10)
            {
                roundCursor = cursor10;
                doubleRoundCursor = cursor20;
            }
            else if (cX <= 12)
            {
                roundCursor = cursor12;
                doubleRoundCursor = cursor24;
            }
            else if (cX <= 14)
            {
                roundCursor = cursor14;
                doubleRoundCursor = cursor28;
            }
            else
            {
                roundCursor = cursor8;
                doubleRoundCursor = cursor16;
            }
            // Raised even when the chosen pair is unchanged, so listeners re-read CurrentCursor
            // after every call.
            RaiseCursorChanged();
        }

        public CursorType CurrentCursorType
        {
            get { return curType; }
            // Raises CursorChanged even when the new type equals the old one.
            set 
            { 
                curType = value;
                RaiseCursorChanged();
            }
        }

        public Cursor CurrentCursor
        {
            // The getter also updates the cached current field, so reading it has a side effect on
            // later reads for unmatched types.
            get
            {
                switch (curType)
                {
                    case CursorType.Round:
                        current = roundCursor;
                        break;
                    case CursorType.Custom:
                        current = customCursor;
                        break;
                    case CursorType.Text:
                        current = textCursor;
                        break;
                    case CursorType.DoubleRound:
                        current = doubleRoundCursor;
                        break;
                    default:
                        break;
                }
                return current;
            }
        }
    }

    /// <summary>
    /// Draws a two-ring pointer on a canvas: a light inner ellipse and a dark outer one, so the
    /// ring stays visible on both light and dark pixels.
    /// </summary>
    class EditorCursor: DependencyObject
    {
        /// <summary>
        /// The inner ring is white at alpha 153 of 255, and the outer ring is black at alpha 229.
        /// </summary>
        readonly Brush innerBrush = new SolidColorBrush(Color.FromArgb(( (byte)153),( (byte)255), (byte)255, (byte)255));
        readonly Brush outerBrush = new SolidColorBrush(Color.FromArgb((byte)229, (byte)0, (byte)0, (byte)0));
        private bool isShown = true;

        public static readonly DependencyProperty CursorWidthProperty;
        
        static EditorCursor()
        {
            // Registered with a default of 2.0; the callback only runs when the value actually
            // changes, and it is what sizes the ellipses.
            CursorWidthProperty = DependencyProperty.Register("CursorWidth", typeof(double), typeof(EditorCursor), new PropertyMetadata(2.0D, WidthPropertyChanged));        
        }

        /// <summary>
        /// The outer ring is 2 units larger so that, with the 1-unit offsets in Handle_MouseMove,
        /// it surrounds the inner ring by one unit on every side. Example: v = 6 gives a 6×6 inner
        /// and an 8×8 outer ellipse.
        /// </summary>
        private static void WidthPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            EditorCursor source = obj as EditorCursor;
            double v = (double)e.NewValue;
            source.inner.Width = source.inner.Height = v;
            source.outer.Width = source.outer.Height = v + 2;
        }

        public double CursorWidth
        {
            get { return (double)GetValue(CursorWidthProperty); }
            set { SetValue(CursorWidthProperty, value); }
        }

        private Ellipse inner, outer;
        private Canvas parent;

        /// <summary>
        /// CreateEllipses must run before BindWidth, because the binding can fire
        /// WidthPropertyChanged at once, and that callback writes to inner and outer.
        /// </summary>
        public EditorCursor(Canvas theparent, EditorController controller)
        {
            parent = theparent;
            CreateEllipses();
            BindWidth(controller);
            parent.Children.Add(inner);
            parent.Children.Add(outer);
            // These static hooks belong to Marker, so the EditorCursor constructed last is the one
            // every marker hides and shows.
            Marker.cursorHider = Hide;
            Marker.cursorShower = Show;
        }

        /// <summary>
        /// Keeps CursorWidth tied to the controller's Width property, so changing the controller's
        /// width resizes the rings.
        /// </summary>
        private void BindWidth(EditorController controller)
        {
            Binding b = new Binding();
            b.Source = controller;
            b.Path = new PropertyPath("Width");
            BindingOperations.SetBinding(this, CursorWidthProperty, b);
        }

        private void CreateEllipses()
        {
            inner = new Ellipse();
            inner.Stroke = innerBrush;
            inner.StrokeThickness = 1;
            inner.SnapsToDevicePixels = true;
            RenderOptions.SetEdgeMode(inner, EdgeMode.Aliased);

            outer = new Ellipse();
            outer.Stroke = outerBrush;
            outer.StrokeThickness = 1;
            outer.SnapsToDevicePixels = true;
            RenderOptions.SetEdgeMode(outer, EdgeMode.Aliased);
        }

        /// <summary>
        /// Centres both rings on the pointer. Example: pointer (100, 40) with width 6 puts the
        /// inner ring at (97, 37) and the outer at (96, 36).
        /// </summary>
        public void Handle_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point p = e.GetPosition(parent);
            double l = p.X - CursorWidth / 2;
            double t = p.Y - CursorWidth / 2;
            Canvas.SetLeft(inner, l);
            Canvas.SetTop(inner, t);
            Canvas.SetLeft(outer, l - 1);
            Canvas.SetTop(outer, t - 1);
        }

        public void Handle_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Hide();
        }

        public void Handle_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Show();
        }

        /// <summary>
        /// The isShown flag makes repeated Hide or Show calls no-ops.
        /// </summary>
        public void Hide()
        {
            if (isShown)
            {
                inner.Visibility = Visibility.Hidden;
                outer.Visibility = Visibility.Hidden;
                isShown = false;
            }
        }
        public void Show()
        {
            if (!isShown)
            {
                inner.Visibility = Visibility.Visible;
                outer.Visibility = Visibility.Visible;
                isShown = true;
            }
        }
    }

    /// <summary>
    /// A 12×12 handle on a canvas that moves one shape point. It stores its position in real
    /// coordinates and re-projects it whenever the frame's viewport changes.
    /// </summary>
    public class Marker : Canvas
    {
        public delegate void ExtraActions();
        public delegate void ShapePositionSetter(Point point);
        public delegate void MarkerPositionSetter(double left, double top);
        public delegate void MainCursorStateSetter();

        /// <summary>
        /// Shared by all markers; EditorCursor's constructor assigns them, and they stay null until
        /// one exists.
        /// </summary>
        public static MainCursorStateSetter cursorHider;
        public static MainCursorStateSetter cursorShower;

        private EditorController context;
        private ShapePositionSetter ssetter;
        private UIElement uielement;
        private Shape shape;
        private ExtraActions actionsStart, actionsEnd;
        /// <summary>
        /// realLeft and realTop are in unscaled image coordinates, kept so the marker can be
        /// re-projected after zoom or scroll; the half sizes give a 12×12 marker.
        /// </summary>
        private double realLeft, realTop, halfWidth = 6, halfHeight = 6;
        private bool isCaptured = false;
        private bool isDragging = false;
        private ShapeGeometry geometry;

        /// <summary>
        /// The marker adds itself to parent and hands back SetPosition through markerSetter so the
        /// owner can place it. It subscribes to the frame's viewport event, so ReleaseMarker must
        /// be called when the marker is discarded.
        /// </summary>
        public Marker(Canvas parent, Shape ishape, UIElement positionHolder, EditorController icontroller,
                        ShapePositionSetter shapeSetter, out MarkerPositionSetter markerSetter, Cursor cursor, ExtraActions istart = null, ExtraActions iend = null)
        {
            parent.Children.Add(this);
            CreateBackground();
            ssetter = shapeSetter;
            markerSetter = new MarkerPositionSetter(SetPosition);
            uielement = positionHolder;
            this.Cursor = cursor;
            context = icontroller;
            shape = ishape;
            actionsStart = istart;
            actionsEnd = iend;
            context.frame.ViewportGeometryChanged += new EventHandler<ViewportEventArgs>(Handle_FrameGeometryChanged);
        }

        public void ReleaseMarker()
        {
            // Removing a fresh delegate works because delegate equality compares target and
            // method.
            context.frame.ViewportGeometryChanged -= new EventHandler<ViewportEventArgs>(Handle_FrameGeometryChanged);
        }

        private void CreateBackground()
        {
            Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Images/markerActive.png")));
            Width = halfWidth * 2;
            Height = halfHeight * 2;
        }

        /// <summary>
        /// Converts real coordinates to scaled ones including the frame's offset, then subtracts
        /// half the size to centre the marker. Example: scaled (100, 50) gives left 94 and top 44.
        /// </summary>
        public void SetPosition(double left, double top)
        {
            realLeft = left; realTop = top;
            Canvas.SetLeft(this, context.frame.RealToScaledWithXoffset(realLeft) - halfWidth);
            Canvas.SetTop(this, context.frame.RealToScaledWithYoffset(realTop) - halfHeight);
        }

        public void Handle_FrameGeometryChanged(object sender, ViewportEventArgs args)
        {
            SetPosition(realLeft, realTop);
        }

        /// <summary>
        /// OnMouseDown event handler
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                isDragging = true;
                isCaptured = this.CaptureMouse();
                // Snapshots the geometry before any change, so the command built on mouse up holds
                // the before state.
                geometry = shape.CreateShapeGeometry();
                if (actionsStart != null)
                    actionsStart();
                // The pointer is taken relative to positionHolder and converted to real
                // coordinates before the shape is moved.
                ssetter(context.frame.ScaledToReal(e.GetPosition(uielement)));
            }
            // Marked handled for every button, so Projector's handlers do not also react to
            // presses on a marker.
            e.Handled = true;
        }

        /// <summary>
        /// OnMouseMove event handler
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only a drag started by a left press moves the shape; plain hovering does nothing.
            if (isDragging)
                ssetter(context.frame.ScaledToReal(e.GetPosition(uielement)));
            e.Handled = true;
        }

        /// <summary>
        /// OnMouseUp event handler
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (isDragging)
            {
                ssetter(context.frame.ScaledToReal(e.GetPosition(uielement)));
                if (actionsEnd != null)
                    actionsEnd();
                // Pairs the snapshot from mouse down with the current geometry, and puts the
                // result into the controller's history as one command.
                GeometryChangedCommand command = new GeometryChangedCommand(shape, geometry, shape.CreateShapeGeometry());
                context.AddCommandToHistory(command);
            }

            // CaptureMouse can fail, so capture is released only if it was acquired.
            if (isCaptured)
            {
                this.ReleaseMouseCapture();
            }

            isDragging = isCaptured = false;
            e.Handled = true;
        }

        /// <summary>
        /// Hides the ring cursor while the pointer is over a marker, and the leave handler shows it
        /// again; both are skipped if no EditorCursor has registered.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (cursorHider != null)
                cursorHider();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (cursorShower != null)
                cursorShower();
        }
    }

    /// <summary>
    /// Canvas that hosts the image frame, its scrollbars and the viewport shadow, and reports on
    /// each mouse move whether the pointer is over a figure.
    /// </summary>
    public class Projector : Canvas
    {
        /// <summary>
        /// Number of 1-unit rings drawn outward from the viewport edge to form the shadow.
        /// </summary>
        private const int NumberOfShadowLayers = 7;
        /// <summary>
        /// Subtracted on both sides, so the frame gets 20 units less than the canvas in each
        /// direction.
        /// </summary>
        private const int WidthMargin = 10;
        private const int HeightMargin = 10;

        #region Fields

        protected Brush backgroundBrush;
        private ScrollBar bottomScroll;
        private ScrollBar rightScroll;
        public ProjectorScrolls projectorScrolls;
        public Frame frame;
        public GlowStage glowLayer;
        public MarkersLayer markersLayer;
        private EditorController context;
        private bool sizeSet = false;

        #endregion

        #region Events
        public event EventHandler<CursorChangeEventArgs> CursorOnFigure;

        private void RaiseCursorOnFigure(bool isOnFigure, Cursor cursor)
        {
            if (CursorOnFigure != null)
                CursorOnFigure(this, new CursorChangeEventArgs(isOnFigure, cursor));

        }

        #endregion

        #region Properties

        /// <summary>
        /// Clamped at zero. Example: ActualWidth 15 gives 15 − 20 = −5, which becomes 0.
        /// </summary>
        private double ActualProjectorWidth
        {
            get
            {
                double retval = ActualWidth - WidthMargin * 2;
                if (retval < 0)
                    retval = 0;
                return retval;
            }
        }

        private double ActualProjectorHeight
        {
            get
            {
                double retval = ActualHeight - HeightMargin * 2;
                if (retval < 0)
                    retval = 0;
                return retval;
            }
        }

        #endregion

        /// <summary>
        /// Ring i is drawn i units outside the viewport with alpha 255·(7−i)/7, so i = 0 is opaque
        /// and i = 6 has alpha 36. Nothing is drawn before SetImage supplies a controller.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            if (context != null && context.IsShadowToPicture)
            {
                for (int i = 0; i < NumberOfShadowLayers; i++)
                {
                    Color c = Color.FromArgb((byte)(255 * ((NumberOfShadowLayers - i) / (double)NumberOfShadowLayers)), (byte)16, (byte)16, (byte)16);
                    dc.DrawRoundedRectangle(null, new Pen(new SolidColorBrush(c), 1), new Rect(projectorScrolls.CurrentLeft - i, projectorScrolls.CurrentTop - i,
                                                                    projectorScrolls.CurrentViewportWidth + 2 * i, projectorScrolls.CurrentViewportHeight + 2 * i), 3, 3);
                }
            }
        }

        public Projector()
        {
            // Keeps the frame and shadow from drawing outside the canvas.
            ClipToBounds = true;
        }

        public void SetImage(BitmapSource screenshot, EditorController controller)
        {
            context = controller;
            // The frame must exist before ProjectorScrolls, whose constructor takes it; the
            // controller then receives references to the stages, the frame and this projector.
            frame = new Frame(screenshot, ActualProjectorWidth, ActualProjectorHeight);
            projectorScrolls = new ProjectorScrolls(frame, controller);
            frame.ViewportGeometryChanged += new EventHandler<ViewportEventArgs>(Handle_FrameGeometryChanged);
            this.Children.Add(frame);
            controller.readyStage = frame.drawingStage;
            controller.glowLayer = frame.glowStage;
            controller.markersLayer = frame.markersLayer;
            controller.projector = this;
            controller.frame = frame;
            this.CursorOnFigure += new EventHandler<CursorChangeEventArgs>(controller.Handle_CursorOnFigure);
        }

        /// <summary>
        /// Scrolling steps are 10 for arrows and 100 for page clicks; the bindings read from
        /// projectorScrolls, so SetImage must run first.
        /// </summary>
        public void SetScrolls(ScrollBar bottom, ScrollBar right)
        {
            bottomScroll = bottom;
            rightScroll = right;
            bottomScroll.SmallChange = 10;
            bottomScroll.LargeChange = 100;
            rightScroll.SmallChange = 10;
            rightScroll.LargeChange = 100;
            BindBottom();
            BindRight();
        }

        /// <summary>
        /// RangeBase.Value binds two-way by default, so dragging the bar writes back to
        /// BottomPosition. Tag carries BottomCanShow for whatever reads the scrollbar's Tag.
        /// </summary>
        private void BindBottom()
        {
            bottomScroll.Minimum = 0;
            Binding bmax = new Binding();
            bmax.Source = projectorScrolls;
            bmax.Path = new PropertyPath("HorizontalMax");
            bottomScroll.SetBinding(RangeBase.MaximumProperty, bmax);

            Binding vs = new Binding();
            vs.Source = projectorScrolls;
            vs.Path = new PropertyPath("ViewportWidth");
            bottomScroll.SetBinding(ScrollBar.ViewportSizeProperty, vs);

            Binding bv = new Binding();
            bv.Source = projectorScrolls;
            bv.Path = new PropertyPath("BottomPosition");
            bottomScroll.SetBinding(RangeBase.ValueProperty, bv);

            Binding hb = new Binding();
            hb.Source = projectorScrolls;
            hb.Path = new PropertyPath("BottomCanShow");
            bottomScroll.SetBinding(FrameworkElement.TagProperty, hb);
        }

        private void BindRight()
        {
            rightScroll.Minimum = 0;
            Binding rmax = new Binding();
            rmax.Source = projectorScrolls;
            rmax.Path = new PropertyPath("VerticalMax");
            rightScroll.SetBinding(RangeBase.MaximumProperty, rmax);

            Binding vs = new Binding();
            vs.Source = projectorScrolls;
            vs.Path = new PropertyPath("ViewportHeight");
            rightScroll.SetBinding(ScrollBar.ViewportSizeProperty, vs);

            Binding rv = new Binding();
            rv.Source = projectorScrolls; 
            rv.Path = new PropertyPath("RightPosition");
            rightScroll.SetBinding(RangeBase.ValueProperty, rv);

            Binding hb = new Binding();
            hb.Source = projectorScrolls;
            hb.Path = new PropertyPath("RightCanShow");
            rightScroll.SetBinding(FrameworkElement.TagProperty, hb);
        }

        /// <summary>
        /// Sets the frame's initial size from the margin-reduced area and records that this has
        /// been done.
        /// </summary>
        public void SetFirstSize()
        {
            if (frame != null)
            {
                frame.SetFirstDesiredMeasures(ActualProjectorWidth, ActualProjectorHeight);
                sizeSet = true;
            }
        }

        /// <summary>
        /// The first call with a non-zero area does the initial sizing. Later calls, and calls made
        /// while the area is still zero, update the scroll model with the full canvas size and no
        /// event data. Either way the best scale is then recomputed.
        /// </summary>
        public void RefreshSize()
        {
            if (frame != null)
            {
                if (!sizeSet && ActualProjectorHeight != 0 && ActualProjectorWidth != 0)
                    SetFirstSize();
                else
                {
                    projectorScrolls.HandleViewportChanged(this.ActualWidth, this.ActualHeight, null);
                }
                frame.RecountBestScale(ActualProjectorWidth, ActualProjectorHeight);
            }
        }

        /// <summary>
        /// Updates the scroll model for the new viewport and redraws so the shadow follows it.
        /// </summary>
        private void Handle_FrameGeometryChanged(object sender, ViewportEventArgs e)
        {
            projectorScrolls.HandleViewportChanged(this.ActualWidth, this.ActualHeight, e);
            InvalidateVisual(); 
        }

        /// <summary>
        /// Hit-tests shapes first, then glow visuals, using real coordinates. Over a shape, the
        /// shape's OverCursor is used, or CursorShape's current cursor if it has none. Over a glow
        /// visual, SizeAll is used. Elsewhere the cursor is also SizeAll, but with isOnFigure
        /// false. The event fires on every move.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Cursor currentCursor = Cursors.SizeAll;
            Shapes.Shape v = frame.drawingStage.GetVisualWithHit(frame.ScaledToReal(e.GetPosition(frame)));
            bool b = false;
            if (v != null)
            {
                currentCursor = v.OverCursor ?? context.cursorShape.CurrentCursor;
                b = true;
            }
            else
            {
                DrawingVisual vis = frame.glowStage.GetVisualWithHit(frame.ScaledToReal(e.GetPosition(frame)));
                if (vis != null)
                {
                    currentCursor = Cursors.SizeAll;
                    b = true;
                }
            }
            RaiseCursorOnFigure(b, currentCursor);
            base.OnMouseMove(e);
        }
    }

    /// <summary>
    /// Carries whether the pointer is over a figure and the cursor chosen for that position.
    /// </summary>
    public class CursorChangeEventArgs: EventArgs
    {
        public bool isOnFigure;
        public Cursor cursorOnFigure;

        public CursorChangeEventArgs(bool onFigure, Cursor icursorOnFigure)
        {
            isOnFigure = onFigure;
            cursorOnFigure = icursorOnFigure;
        }
    }
}
