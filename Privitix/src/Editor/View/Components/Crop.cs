/*
 * Draws and edits a crop selection over an image frame. Two working corner points, NW and SE, are
 * kept in frame coordinates. One DrawingVisual on the front stage darkens the four bands outside
 * the selection, and eight markers plus a center rectangle let the user drag corners, edges or the
 * whole area. Every edit path (marker setters, center-rect drag, typed width or height, the square
 * toggle) clamps the points to the captured frame rectangle and then calls CountRectPositions.
 * That method rounds the bounds, redraws the bands, moves every marker and publishes Width,
 * Height, RealWidth, RealHeight, NorthWest and SouthEast. GeometryChanged is raised only when one
 * of the last four actually changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Garsatra.Editor.View.ProjectorComponents;
using Garsatra.Editor.Controller;
using System.ComponentModel;

namespace Garsatra.Editor.View.Components
{
  /// <summary>
  /// Owners must call Dispose to take the visual, markers and center rectangle off their layers;
  /// nothing else here removes them.
  /// </summary>
  public class Crop : IDisposable, INotifyPropertyChanged
  {
    /// <summary>
    /// Holds all four dimming bands at once; each RenderOpen replaces its whole previous content.
    /// </summary>
    private DrawingVisual rects;

    // NorthWest point
    private Point NW = new Point(0, 0);
    // SouthEast point
    private Point SE = new Point(0, 0);

    // Gets NW corner of crop rect: top left corner (according to frame's coordinates)
    public Point NorthWest
    {
      get { return northWest; }
      set
      {
        // The flag is set only on a real change and is cleared by RaiseGeometryChangedIfNecessary,
        // so several setters assigned in one refresh produce a single event.
        if (northWest.X != value.X || northWest.Y != value.Y) needRaiseGeometryChanged = true;
        northWest = value;
      }

    }
    // Gets SE corner: bottom right corner (according to frame's coordinates)
      public Point SouthEast
      {
          get { return southEast; }
          set
          {
              if (southEast.X != value.X || southEast.Y != value.Y) needRaiseGeometryChanged = true;
              southEast = value;
          }

      }
    /// <summary>
    /// Published copies of the working points NW and SE. Only RefreshMarkers copies the working
    /// points in, so during an edit the two pairs can differ until the next CountRectPositions.
    /// </summary>
    private Point northWest = new Point(0, 0);
    private Point southEast = new Point(0, 0);

      #region Geometry changed event

      /// <summary>
      /// Shared by the NorthWest, SouthEast, RealWidth and RealHeight setters so that one refresh
      /// raises at most one GeometryChanged.
      /// </summary>
      private bool needRaiseGeometryChanged = false;
      private EventHandler geometryChanged;

      /// <summary>
      /// Lock-free add/remove. It reads the delegate, builds the combined one and swaps it in with
      /// CompareExchange, retrying if another thread replaced the field in between.
      /// </summary>
      public event EventHandler GeometryChanged
      {
          add
          {
              EventHandler handler = geometryChanged;
              EventHandler lastHandler;
              do
              {
                  lastHandler = handler;
                  EventHandler newHandler = (EventHandler)System.Delegate.Combine(lastHandler, value);
                  handler = System.Threading.Interlocked.CompareExchange(ref geometryChanged, newHandler, lastHandler);
              }
              while (handler != lastHandler);
          }
          remove
          {
              EventHandler handler = geometryChanged;
              EventHandler lastHandler;
              do
              {
                  lastHandler = handler;
                  EventHandler newHandler = (EventHandler)System.Delegate.Remove(lastHandler, value);
                  handler = System.Threading.Interlocked.CompareExchange(ref geometryChanged, newHandler, lastHandler);
              }
              while (handler != lastHandler);
          }
      }

      /// <summary>
      /// Passes this as sender with EventArgs.Empty; in this class it is reached through
      /// RaiseGeometryChangedIfNecessary.
      /// </summary>
      protected virtual void OnGeometryChanged()
      {
          if(geometryChanged!=null)
          {
              geometryChanged(this, EventArgs.Empty);
          }
      }

      #endregion

      /// <summary>
      /// Unrounded selection width, as opposed to the integer Width used by bound widgets.
      /// </summary>
      double realWidth = 0;

        /// <summary>
        /// Selected area width
        /// </summary>
      public double RealWidth
      {
          get { return realWidth; }
          set 
          {
              if (realWidth != value) needRaiseGeometryChanged = true;
              realWidth = value;
          }
      }
      double realHeight = 0;
      /// <summary>
      /// Selected area height
      /// </summary>
      public double RealHeight
      {
          get { return realHeight; }
          set
          {
              if (realHeight != value) needRaiseGeometryChanged = true;
              realHeight = value;
          }
      }

      /// <summary>
      /// Gets current rectangle. 
      /// NorthWest point (according to frame's coordinates) goes first, then SouthEast point
      /// </summary>
    public Rect CurrentRect
    {
      get
      {
        // Each coordinate is rounded, and Rect built from two points covers both. For example, NW
        // (10.4, 20.6) and SE (5, 30) give X 5, Y 21, width 5, height 9, even though NW lies right
        // of SE.
        return new Rect(new Point(Math.Round(NW.X), Math.Round(NW.Y)), new Point(Math.Round(SE.X), Math.Round(SE.Y)));
      }
    }

    // Image margins in frame (current Image width, current Image height, current Image offset X, current Image offset Y)
    private Rect frameRect;

    // Link to frame instance
    private Frame frame;

    private FrontStage frontStage;
    private MarkersLayer mlayer;
    private EditorController context;

    //rectangles' rect
    private double xmin, xmax, ymin, ymax;

    //rectangle border style
    private Brush rectBrush;

    /// <summary>
    /// Constructor. 
    /// </summary>
    public Crop(FrontStage cropSurface, MarkersLayer markers, EditorController controller)
    {
      context = controller;
      frame = context.frame;
      // frameRect is read only here, and every clamp in this class uses this snapshot.
      frameRect = frame.GetCurrentRect();

      frontStage = cropSurface;
      mlayer = markers;
      double cropW = 0;
      double cropH = 0;
      //percents to set new crop selection area
      const int fraction = 5;
      //if we have gotten really small screenshot, crop rect will be calculated 
      //by another way to prevent bugs within such screenshots
      const int screenWidthLimit = 100;
      const int screenHeightLimit = 100;
      // The starting selection is inset by 5% per side. For example, an 800x600 frame gives cropW
      // 40 and cropH 30. A frame of 100 px or less on an axis keeps the full frame extent on that
      // axis.
      if (frameRect.Height > screenHeightLimit)
      {
          cropH = (frameRect.Height * fraction) / 100;
      }

      if (frameRect.Width > screenWidthLimit)
      {
          cropW = (frameRect.Width * fraction) / 100;
      }

      NW = frame.NorthWestPoint;
      SE = frame.SouthEastPoint;

      NW.X += cropW;
      SE.X -= cropW;

      NW.Y += cropH;
      SE.Y -= cropH;

      // These fields are set directly, bypassing the setters, so the first refresh sees no corner
      // change. RealWidth and RealHeight still change from zero then, but no handler can be
      // attached during construction.
      northWest = NW;
      southEast = SE;

      // Order matters: CountRectPositions draws into rects, moves centerRect and calls the marker
      // setters. CreateMarkers fills those setters through out parameters, so both creation steps
      // must come first.
      CreateRectangles(cropSurface);
      CreateMarkers();
      CountRectPositions();
    }


      #region INotifyPropertyChanged
      private PropertyChangedEventHandler propertyChanged;


      /// <summary>
      /// Same lock-free CompareExchange pattern as GeometryChanged.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged
      {
          add
          {
              PropertyChangedEventHandler handler = propertyChanged;
              PropertyChangedEventHandler lastHandler;
              do
              {
                  lastHandler = handler;
                  PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)
                  Delegate.Combine(lastHandler, value);
                  handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, lastHandler);
              }
              while (handler != lastHandler);
          }
          remove
          {
              PropertyChangedEventHandler handler = propertyChanged;
              PropertyChangedEventHandler lastHandler;
              do
              {
                  lastHandler = handler;
                  PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)
                  Delegate.Remove(lastHandler, value);
                  handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, lastHandler);
              }
              while (handler != lastHandler);
          }
      }

      /// <summary>
      /// In this class the names raised are WidthText, HeightText and ForceSquare; the integer
      /// Width and Height are never announced themselves.
      /// </summary>
      protected virtual void OnPropertyChanged(string propertyName)
      {
          if (propertyChanged!= null)
          {
              propertyChanged(this, new PropertyChangedEventArgs(propertyName));
          }
      }

      #endregion


    // Rectangles around center crop selection
    void CreateRectangles(FrontStage stage)
    {
      rects = new DrawingVisual();
      // Black at alpha 70 of 255, so the area outside the selection is dimmed, not hidden.
      rectBrush = new SolidColorBrush(Color.FromArgb(70, 0, 0, 0));

      topRect = new Rect();
      bottomRect = new Rect();
      leftRect = new Rect();
      rightRect = new Rect();

      // Added once here and removed in Dispose.
      frontStage.AddEditorDrawingVisual(rects);

      // Drags of the center rectangle come back through CenterRectPointsSetter with both new
      // corners.
      centerRect = new CropCenterRect(mlayer, context, CenterRectPointsSetter);
     
    }

    //counts new rect positions and draw it on frame
    void CountRectPositions()
    {
      // Min/max normalizes the bounds, so bands and markers stay correct even if a drag put NW
      // right of or below SE. For example, NW.X 300 and SE.X 200 give xmin 200 and xmax 300.
      xmin = Math.Round(Math.Min(NW.X, SE.X));
      xmax = Math.Round(Math.Max(NW.X, SE.X));
      ymin = Math.Round(Math.Min(NW.Y, SE.Y));
      ymax = Math.Round(Math.Max(NW.Y, SE.Y));
      // All four bands must be drawn inside this one RenderOpen block, since the next RenderOpen
      // discards them.
      using (DrawingContext dc = rects.RenderOpen())
      {
        SetLeftRectPos(dc);
        SetRightRectPos(dc);
        SetTopRectPos(dc);
        SetBottomRectPos(dc);
      }

      // Every geometry change ends here, which also publishes sizes and raises GeometryChanged.
      RefreshMarkers(); //refresh position of all markers according to new rect position
    }


    private CropCenterRect centerRect;
    private Rect topRect, bottomRect, leftRect, rightRect;

    /// <summary>
    /// The left and right bands span the full frame height, while the top and bottom bands cover
    /// only xmin..xmax, so corners are not dimmed twice.
    /// </summary>
    void SetLeftRectPos(DrawingContext dc)
    {
      try
      {
        leftRect.X = frameRect.X;
        leftRect.Y = frameRect.Y;
        leftRect.Width = xmin - frameRect.X;
        leftRect.Height = frameRect.Height;
      }
      catch
      {
        // Rect rejects a negative width or height with an ArgumentException; in that case the band
        // is drawn empty.
        leftRect.Width = leftRect.Height = 0;
      }
      dc.DrawRectangle(rectBrush, null, leftRect);
    }

    void SetRightRectPos(DrawingContext dc)
    {
      try
      {
        rightRect.X = xmax;
        rightRect.Y = frameRect.Y;
        // Runs from xmax to the frame's right edge; it is zero wide when the selection touches
        // that edge.
        rightRect.Width = frameRect.Right - xmax;
        rightRect.Height = frameRect.Height;
      }
      catch
      {
        rightRect.Width = rightRect.Height = 0;
      }
      dc.DrawRectangle(rectBrush, null, rightRect);
    }
                                          
    void SetTopRectPos(DrawingContext dc)
    {
      try
      {
        topRect.X = xmin;
        topRect.Y = frameRect.Y;
        topRect.Width = xmax - xmin;
        // Height from the frame top down to the selection's top edge.
        topRect.Height = ymin - frameRect.Top;
      }
      catch
      {
        topRect.Width = topRect.Height = 0;
      }
      dc.DrawRectangle(rectBrush, null, topRect);
    }
                                             
    void SetBottomRectPos(DrawingContext dc)
    {
      try
      {
        bottomRect.X = xmin;
        bottomRect.Y = ymax;
        bottomRect.Width = xmax - xmin;
        // Height from the selection's bottom edge down to the frame bottom.
        bottomRect.Height = frameRect.Bottom - ymax;
      }
      catch
      {
        bottomRect.Width = bottomRect.Height = 0;
      }
      dc.DrawRectangle(rectBrush, null, bottomRect);
    }


    /// <summary>
    /// One marker per corner and edge midpoint.
    /// </summary>
    CropMarker mNW, mW, mSW, mS, mSE, mE, mNE, mN;

    /// <summary>
    /// Filled by the CropMarker constructors' out parameters; RefreshMarkers calls them to place
    /// the markers and skips any that is null.
    /// </summary>
    CropMarker.MarkerPositionSetter sNW, sW, sSW, sS, sSE, sE, sNE, sN;

    void CreateMarkers()
    {
      // Each marker gets the setter it calls with a dragged position, a resize cursor matching its
      // direction, and RecountPoints.
      mNW = new CropMarker(mlayer, context.frame, context, new CropMarker.ShapePositionSetter(NWsetter), out sNW, System.Windows.Input.Cursors.SizeNWSE, RecountPoints);

      mNE = new CropMarker(mlayer, context.frame, context, new CropMarker.ShapePositionSetter(NEsetter), out sNE, System.Windows.Input.Cursors.SizeNESW, RecountPoints);

      mSW = new CropMarker(mlayer, context.frame, context, new CropMarker.ShapePositionSetter(SWsetter), out sSW, System.Windows.Input.Cursors.SizeNESW, RecountPoints);

      mSE = new CropMarker(mlayer, context.frame, context, new CropMarker.ShapePositionSetter(SEsetter), out sSE, System.Windows.Input.Cursors.SizeNWSE, RecountPoints);

      mN = new CropMarker(mlayer, context.frame, context, new CropMarker.ShapePositionSetter(Nsetter), out sN, System.Windows.Input.Cursors.SizeNS, RecountPoints);

      mE = new CropMarker(mlayer, context.frame, context, new CropMarker.ShapePositionSetter(Esetter), out sE, System.Windows.Input.Cursors.SizeWE, RecountPoints);

      mW = new CropMarker(mlayer, context.frame, context, new CropMarker.ShapePositionSetter(Wsetter), out sW, System.Windows.Input.Cursors.SizeWE, RecountPoints);

      mS = new CropMarker(mlayer, context.frame, context, new CropMarker.ShapePositionSetter(Ssetter), out sS, System.Windows.Input.Cursors.SizeNS, RecountPoints);
    }

    /// <summary>
    /// Rebuilds NW and SE from the rounded, normalized bounds, so afterwards NW is the top-left and
    /// SE the bottom-right corner.
    /// </summary>
    void RecountPoints()
    {
      NW = new Point(xmin, ymin);
      SE = new Point(xmax, ymax);
    }

    #region shape position setters

    //  northwest pos setter
    void NWsetter(Point position)
    {
      // Square mode keeps SE fixed. The side is the smaller distance from SE to the clamped
      // pointer, keeping its direction. For example, SE (400,300) and pointer (250,220) give
      // offsets -150 and -80, so the side is 80 and NW becomes (320,220).
      if (forceSquare)
      {
        Point realPosition = Fit(position);
        double xOffset = realPosition.X - SE.X;
        double yOffset = realPosition.Y - SE.Y;
        double xOffset2 = Math.Abs(xOffset);
        double yOffset2 = Math.Abs(yOffset);

        double min = Math.Min(xOffset2, yOffset2);
        NW.X = FitX(SE.X + min * Math.Sign(xOffset)); 
        NW.Y = FitY(SE.Y + min * Math.Sign(yOffset)); 
      }
      else
      {
        NW.X = FitX(position.X);
        NW.Y = FitY(position.Y);
      }
      

      CountRectPositions();
    }
    //   northeast pos setter
    void NEsetter(Point position)
    {
      // Moves the right and top edges; in square mode the opposite corner (NW.X, SE.Y) is the
      // fixed anchor.
      if (forceSquare)
      {
        Point realPosition = Fit(position);
        double xOffset = realPosition.X - NW.X;
        double yOffset = realPosition.Y - SE.Y;
        double xOffset2 = Math.Abs(xOffset);
        double yOffset2 = Math.Abs(yOffset);

        double min = Math.Min(xOffset2, yOffset2);
        SE.X = FitX(NW.X + min * Math.Sign(xOffset));
        NW.Y = FitY(SE.Y + min * Math.Sign(yOffset));
      }
      else
      {
        SE.X = FitX(position.X);
        NW.Y = FitY(position.Y);
      }

      CountRectPositions();
    }

    //southwest pos setter
    void SWsetter(Point position)
    {
      // Moves the left and bottom edges; in square mode the anchor is (SE.X, NW.Y).
      if (forceSquare)
      {
        Point realPosition = Fit(position);
        double xOffset = realPosition.X - SE.X;
        double yOffset = realPosition.Y - NW.Y;
        double xOffset2 = Math.Abs(xOffset);
        double yOffset2 = Math.Abs(yOffset);

        double min = Math.Min(xOffset2, yOffset2);
        NW.X = FitX(SE.X + min * Math.Sign(xOffset));
        SE.Y = FitY(NW.Y + min * Math.Sign(yOffset));
      }
      else
      {
        NW.X = FitX(position.X);
        SE.Y = FitY(position.Y);
      }

      CountRectPositions();
    }

    //southeast pos setter
    void SEsetter(Point position)
    {
      // Moves the bottom-right corner; in square mode NW is the anchor and the side is the smaller
      // pointer offset from it.
      if (forceSquare)
      {
        Point realPosition = Fit(position);
        double xOffset = realPosition.X - NW.X;
        double yOffset = realPosition.Y - NW.Y;
        double xOffset2 = Math.Abs(xOffset);
        double yOffset2 = Math.Abs(yOffset);

        double min = Math.Min(xOffset2, yOffset2);
        SE.X = FitX(NW.X + min * Math.Sign(xOffset));
        SE.Y = FitY(NW.Y + min * Math.Sign(yOffset));
      }
      else
      {
        SE.X = FitX(position.X);
        SE.Y = FitY(position.Y);
      }

      CountRectPositions();
    }

    //only West pos setter
    void Wsetter(Point position)
    {
      // Without square mode only the left edge moves. With it, the top edge follows so height
      // equals width with SE fixed. For example, NW.X 100, SE.X 300 and SE.Y 400 give NW.Y 200.
      if (!forceSquare)
      {
        NW.X = FitX(position.X);
        CountRectPositions();
        return;
      }

      NW.X = FitX(position.X);
        //calculate crop height
      double height = SE.X-NW.X;

      NW.Y = FitY(SE.Y - height);
      CountRectPositions();
    }

    //only East pos setter
    void Esetter(Point position)
    {
      // In square mode the bottom edge follows the new width, keeping NW fixed.
      if (!forceSquare)
      {
        SE.X = FitX(position.X);
        CountRectPositions();
        return;
      }

      SE.X = FitX(position.X);
      double height = SE.X - NW.X;

      SE.Y = FitY(NW.Y + height);
      CountRectPositions();
    }

    //South
    void Ssetter(Point position)
    {
      // In square mode the right edge follows the new height, keeping NW fixed.
      if (!forceSquare)
      {
        SE.Y = FitY(position.Y);
        CountRectPositions();
        return;
      }

      SE.Y = FitY(position.Y);
      double width = SE.Y - NW.Y;

      SE.X = FitX(NW.X + width);
      CountRectPositions();
    }

    //North
    void Nsetter(Point position)
    {
      // In square mode the left edge follows the new height, keeping SE fixed.
      if (!forceSquare)
      {
        NW.Y = FitY(position.Y);
        CountRectPositions();
        return;
      }

      NW.Y = FitY(position.Y);
      double width = SE.Y - NW.Y;

      NW.X = FitX(SE.X - width);
      CountRectPositions();
    }


    #endregion

    #region Utils
    /// <summary>
    /// Clamps into [frameRect.X, frameRect.Right]. With a frame spanning 0..800, -20 becomes 0 and
    /// 900 becomes 800.
    /// </summary>
    double FitX(double X)
    {
      if (X < frameRect.X)
        X = frameRect.X;
      if (X > frameRect.Right)
        X = frameRect.Right;
      return X;
    }

    double FitY(double Y)
    {
      if (Y < frameRect.Y)
        Y = frameRect.Y;
      if (Y > frameRect.Bottom)
        Y = frameRect.Bottom;
      return Y;
    }

    Point Fit(Point p)
    {
      return new Point(FitX(p.X), FitY(p.Y));
    }

    /// <summary>
    /// Corner markers go to the bounds, and edge markers to the midpoints of their sides.
    /// </summary>
    void RefreshMarkers()
    {
      if (sNW != null)
        sNW(xmin, ymin);
      if (sNE != null)
        sNE(xmax, ymin);
      if (sSW != null)
        sSW(xmin, ymax);
      if (sSE != null)
        sSE(xmax, ymax);

      if (sN != null)
        sN((xmin + xmax) / 2, ymin);
      if (sE != null)
        sE(xmax, (ymin + ymax) / 2);
      if (sW != null)
        sW(xmin, (ymin + ymax) / 2);
      if (sS != null)
        sS((xmin + xmax) / 2, ymax);

      if (centerRect != null)
        centerRect.SetNewPositions(xmin, ymin, xmax, ymax);

      // Setting Width and Height raises WidthText/HeightText only if the rounded integer changed.
      Width = (int)(Math.Round(Math.Abs(NW.X - SE.X)));
      Height = (int)(Math.Round(Math.Abs(NW.Y - SE.Y)));
      
      RealWidth = Math.Abs(NW.X - SE.X);
      RealHeight = Math.Abs(NW.Y - SE.Y);

      NorthWest = NW;
      SouthEast = SE;

      RaiseGeometryChangedIfNecessary();
    }

    /// <summary>
    /// The flag is cleared even when nothing changed, so the next refresh starts clean.
    /// </summary>
    void RaiseGeometryChangedIfNecessary()
    {
        if(needRaiseGeometryChanged)
        {
            OnGeometryChanged();
        }

        needRaiseGeometryChanged = false;
    }

    void CenterRectPointsSetter(Point newNW, Point newSE)
    {
      // The center rectangle moves the selection as a whole, so both corners are shifted together
      // before redrawing.
      FitPoints(newNW, newSE);
      CountRectPositions();
    }

    void FitPoints(Point newNW, Point newSE)
    {
      // Each out-of-frame coordinate shifts both points by its overshoot, keeping the size. For
      // example, with frame left 0, NW.X -15 and SE.X 185 become 0 and 200. FitPoint then clamps
      // and rounds whatever still lies outside, such as an area wider than the frame.
      ApplyXOffset(ref newNW, ref newSE, OutX(newNW.X));
      ApplyXOffset(ref newNW, ref newSE, OutX(newSE.X));

      ApplyYOffset(ref newNW, ref newSE, OutY(newNW.Y));
      ApplyYOffset(ref newNW, ref newSE, OutY(newSE.Y));

      NW = FitPoint(newNW);
      SE = FitPoint(newSE);
    }

    /// <summary>
    /// Signed correction: positive when X is left of the frame, negative when past its right edge,
    /// zero inside.
    /// </summary>
    double OutX(double X)
    {
      double offset = 0;
      if (X < frameRect.Left)
        offset = frameRect.Left - X;
      else if (X > frameRect.Right)
        offset = frameRect.Right - X;

      return offset;
    }

    double OutY(double Y)
    {
      double offset = 0;
      if (Y < frameRect.Top)
        offset = frameRect.Top - Y;
      else if (Y > frameRect.Bottom)
        offset = frameRect.Bottom - Y;

      return offset;
    }

    void ApplyXOffset(ref Point pos1, ref Point pos2, double offset)
    {
      pos1.X += offset;
      pos2.X += offset;
    }

    void ApplyYOffset(ref Point pos1, ref Point pos2, double offset)
    {
      pos1.Y += offset;
      pos2.Y += offset;
    }

    Point FitPoint(Point oldPoint)
    {
      // Final clamp plus rounding to whole coordinates.
      return new Point(Math.Round(FitX(oldPoint.X)), Math.Round(FitY(oldPoint.Y)));
    }

    #endregion

    #region width and height setters
    
      //doing this because this value must be integer in Garsatra 1.0.x
      protected int integerWidth;

      //public observable property for 2-way binding to HorisontalUpDown widget
      public int Width
      {
          // The getter ignores integerWidth and recomputes from the live points, so bindings
          // always read the current rounded size.
          get { return (int)(Math.Round(Math.Abs(NW.X - SE.X))); }
          set
          {
              if (integerWidth != value)
              {
                  integerWidth = value;
                  OnPropertyChanged("WidthText");
              }
          }
      }

      //public observable property for 2-way binding to HorisontalBox widget
      public string WidthText
      {
          get
          {
              return Width.ToString();
          }
          set
          {
              // int.Parse throws on text like "abc" or on overflow; that, and any value of zero or
              // less, leaves the selection unchanged.
              try
              {
                  int width = int.Parse(value);
                  if (width > 0)
                  {
                      // Width is set first so integerWidth matches the typed value, then the
                      // geometry is changed to it.
                      Width = width;
                      SetNewWidth(width);
                  }
              }
              catch
              {
              }
          }
      }

      //doing this because this value must be integer in Garsatra 1.0.x
      protected int integerHeight;

      //public observable property for 2-way binding to VerticalUpDown widget
      public int Height
      {
          // Recomputed from NW and SE like Width; integerHeight only detects changes for the
          // HeightText notification.
          get { return (int)(Math.Round(Math.Abs(NW.Y - SE.Y))); }
          set
          {
              if (integerHeight != value)
              {
                  integerHeight = value;
                  OnPropertyChanged("HeightText");
              }
          }
      }

      //public observable property for 2-way binding to VerticalBox widget
      public string HeightText
      {
          get { return Height.ToString(); }
          set
          {
              try
              {
                  // Same handling as WidthText: unparsable or non-positive text is ignored.
                  int height = int.Parse(value);
                  if (height > 0)
                  {
                      Height = height;
                      SetNewHeight(height);
                  }
              }
              catch
              {
              }
          }
      }
    
    //set new horisontal crop area size
    void SetNewWidth(int value)
    {
      // In square mode the side is the smallest of the value, the frame width and the frame
      // height. For example, a 700 request on an 800x600 frame becomes 600x600.
      if(forceSquare)
      {
       double width=(value<=frameRect.Width)?value:frameRect.Width;
       double height=width;
       if(height>frameRect.Height)
         width=height=frameRect.Height; 
       
       SetNewDimensions(width, height);
      }
      else
      {
        // Only the width changes; the left edge stays unless the right edge would pass the frame.
        SetCorrectWidth(value);
      }
      
      CountRectPositions();
    }
      //set new vertical crop area size
    void SetNewHeight(int value)
    {
      if (forceSquare)
      {
        double height = (value <= frameRect.Height) ? value : frameRect.Height;
        double width = height;
        
        if (width > frameRect.Width)
          width = height = frameRect.Width;

        SetNewDimensions(width, height);
      }
      else
      {
        SetCorrectHeight(value);
      }
      
      CountRectPositions();
    }
    //set new crop area size
    //oversized areas will be fitted
    void SetNewDimensions(double width, double height)
    {
      // Clamps each dimension to the frame size, then applies width before height.
      if (width > frameRect.Width)
      {
        width=frameRect.Width;
      }
      if (height > frameRect.Height)
      {
        height = frameRect.Height;
      }
      
      SetCorrectWidth(width);
      SetCorrectHeight(height);
    }
    //fix and set horisontal crop size not changing the rest of crop rect parameters
    void SetCorrectWidth(double value)
    {
      // Keeps NW.X unless NW.X + value passes the frame's right edge, then moves NW.X left by the
      // overflow. For example, with frame 0..800, NW.X 700 and value 200 give overflow 100, so
      // NW.X becomes 600 and SE.X 800.
      Point newSEPos = SE;
      double overflow = WidthOverflow(value);

      if (overflow > 0)
      {
        NW.X = FitX(NW.X - overflow);
      }
      newSEPos.X = FitX(NW.X + value);

      SE = newSEPos;
    }
    //the same with vertical size fitting
    void SetCorrectHeight(double value)
    {
      // Vertical counterpart of SetCorrectWidth: NW.Y moves up only by the amount the bottom would
      // pass the frame.
      Point newSEPos = SE;
      double overflow = HeightOverflow(value);

      if (overflow > 0)
      {
        NW.Y = FitY(NW.Y - overflow);
      }
      newSEPos.Y = FitY(NW.Y + value);

      SE = newSEPos;
    }
    //fit widths
    double WidthOverflow(double value)
    {
      // Overflow past the right edge if the area started at NW.X, or zero.
      double neededWidth = NW.X + value;
      return neededWidth > frameRect.Right ? neededWidth - frameRect.Right : 0;
    }
    //fit heights
    double HeightOverflow(double height)
    {
      // Overflow past the bottom edge if the area started at NW.Y, or zero.
      double neededHeight = NW.Y + height;
      return neededHeight > frameRect.Bottom ? neededHeight - frameRect.Bottom : 0;
    }

    #endregion

    
      #region Images poroportion settings

      
      /// <summary>
      /// Squeare proportions of thw current crop
      /// </summary>
      public bool ForceSquare
      {
          get { return forceSquare; }
          set 
          {
              // Turning square mode on shrinks the selection to a square right away; turning it
              // off leaves the geometry unchanged. ForceSquare is announced on every assignment,
              // even when the value is unchanged.
              forceSquare = value;
              if (value)
              {
                  SetEqualSides();
              }
              OnPropertyChanged("ForceSquare");
          }
      }
      bool forceSquare;

      /// <summary>
      /// Correct the proportions of the current crop to the square ones
      /// </summary>
      void SetEqualSides()
      {
          // Uses the sizes published at the last refresh. For example, 300x200 becomes 200x200
          // with NW kept, unless SetCorrectWidth/Height must shift it inside the frame.
          double width = RealWidth;
          double height = RealHeight;

          double minLength = Math.Min(width, height);

          SetNewDimensions(minLength, minLength);
          CountRectPositions();
      }

      #endregion

      #region Dispose

      /// <summary>
      /// Disposes resources associated with this crop
      /// </summary>
      public void Dispose()
      {
          //delete it from drawn surface
          try
          {
              // The visual is removed first, then the markers and center rectangle are released;
              // any exception is swallowed and stops the remaining releases.
              frontStage.DeleteEditorDrawingVisual(rects);



              //release all markers from the markerLayer
              mNW.ReleaseMarker();
              mNE.ReleaseMarker();
              mSW.ReleaseMarker();
              mSE.ReleaseMarker();
              mN.ReleaseMarker();
              mE.ReleaseMarker();
              mW.ReleaseMarker();
              mS.ReleaseMarker();

              centerRect.Release();
          }
          catch
          {
          }
      }

      #endregion

  }
}
