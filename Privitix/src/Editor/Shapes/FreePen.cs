using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.View.ProjectorComponents;
using Garsatra.Files;

namespace Garsatra.Editor.Shapes
{
  /// <summary>
  /// A freehand stroke through the dragged points. Drawn with Shift held it is a highlighter:
  /// twice as wide and half transparent. When selected it shows a frame instead of handles.
  /// </summary>
  public class FreePen : Shape
  {
    /// <summary>
    /// How many of the latest steps the jitter filter averages.
    /// </summary>
    private const int StepsToAverage = 5;

    protected List<Point> points = new List<Point>();
    protected MarkersLayer frameStaged;
    protected bool doDrawFrame = false;
    protected Point frameNW;
    protected Point frameSE;
    private bool frameDrawn = false;
    private DistQueue steps = new DistQueue();
    private int stepCount = 0;

    public FreePen(ShapeParameters pars, double scale, double scaleX, double scaleY, MarkersLayer stageForFrame, uint shapeid)
      : base(pars, scale, scaleX, scaleY, shapeid)
    {
      frameStaged = stageForFrame;
      AddToGoogleAnalytics();
    }

    public FreePen(ShapeParameters pars, double realWidth, uint shapeid, bool useRealWidth, MarkersLayer stageForFrame)
      : base(pars, realWidth, shapeid, useRealWidth)
    {
      frameStaged = stageForFrame;
    }

    /// <summary>
    /// A stroke with no frame layer, as drawn over the recording area.
    /// </summary>
    public FreePen(ShapeParameters pars, double realWidth, uint shapeid, bool useRealWidth)
      : this(pars, realWidth, shapeid, useRealWidth, null)
    {
    }

    public override string ToString()
    {
      return "pen";
    }

    /// <summary>
    /// Whether the points are joined by curves rather than straight segments.
    /// </summary>
    protected virtual bool RedrawWithBezier()
    {
      return true;
    }

    #region input
    public override void CreateShape(Point position, ModifierKeys mods, double scale, GlowStage glowLayer = null)
    {
      points.Clear();
      points.Add(position);
      ForceModificationCheck(mods);
      Redraw();
    }

    /// <summary>
    /// Adds the point unless it lies closer to the last one than half the recent average step,
    /// which drops the jitter of a slow hand.
    /// </summary>
    public override void DragMove(Point position, ModifierKeys mods)
    {
      double step = (position - points[points.Count - 1]).Length;
      if (step == 0 || (stepCount > 0 && step < steps.Average / 2))
        return;
      steps.Push(step);
      if (++stepCount > StepsToAverage)
      {
        steps.Pop();
        stepCount--;
      }
      points.Add(position);
      Redraw();
    }

    /// <summary>
    /// The last point is always kept; a single click leaves a dot.
    /// </summary>
    public override void DragEnd(Point position, ModifierKeys mods)
    {
      points.Add(position);
      Redraw();
    }

    public override void ForceModificationCheck(ModifierKeys mods)
    {
      bool shift = (mods & ModifierKeys.Shift) == ModifierKeys.Shift;
      if (shift != modified || points.Count <= 1)
      {
        modified = shift;
        RaiseNeedDoubleShape(modified);
        Redraw();
      }
    }
    #endregion

    #region move
    public override void SetNewTemporaryPosition(double Xoffset, double Yoffset)
    {
      base.SetNewTemporaryPosition(Xoffset, Yoffset);
      if (frameStaged != null)
        frameStaged.SetOffset(this, Xoffset, Yoffset);
    }

    public override void ApplyRealOffset(double realXoffset, double realYoffset)
    {
      if (frameStaged != null)
        frameStaged.ReleaseOffset(this);
      Vector offset = new Vector(realXoffset, realYoffset);
      for (int i = 0; i < points.Count; i++)
      {
        points[i] += offset;
      }
      Redraw();
    }
    #endregion

    #region drawing
    /// <summary>
    /// The stroke as one figure; transformed maps the points through the picture's resize.
    /// Curves pass through the midpoints of the segments with the points as control points.
    /// </summary>
    protected StreamGeometry CreateGeometry(bool transformed)
    {
      StreamGeometry geometry = new StreamGeometry();
      if (points.Count == 0)
        return geometry;
      List<Point> pts = points;
      if (transformed)
      {
        pts = new List<Point>(points.Count);
        foreach (Point p in points)
          pts.Add(ToDrawing(p));
      }
      using (StreamGeometryContext ctx = geometry.Open())
      {
        ctx.BeginFigure(pts[0], false, false);
        if (pts.Count == 1)
        {
          ctx.LineTo(pts[0], true, true);
        }
        else if (RedrawWithBezier() && pts.Count > 2)
        {
          for (int i = 1; i < pts.Count - 1; i++)
          {
            Point middle = new Point((pts[i].X + pts[i + 1].X) / 2, (pts[i].Y + pts[i + 1].Y) / 2);
            ctx.QuadraticBezierTo(pts[i], middle, true, true);
          }
          ctx.LineTo(pts[pts.Count - 1], true, true);
        }
        else
        {
          for (int i = 1; i < pts.Count; i++)
            ctx.LineTo(pts[i], true, true);
        }
      }
      geometry.Freeze();
      return geometry;
    }

    protected override Geometry CreateOutline()
    {
      return points.Count > 0 ? CreateGeometry(true) : null;
    }

    protected override void DrawMainOnContext(DrawingContext dc)
    {
      if (points.Count == 0)
        return;
      if (modified)
      {
        Color color = parameters.ShapeColor;
        Brush marker = new SolidColorBrush(Color.FromArgb(128, color.R, color.G, color.B));
        DrawStroke(dc, CreateOutline(), null, marker, DrawingWidth * 2, parameters.ShapeLineStyle == LineStyle.Dashed, false);
      }
      else
      {
        base.DrawMainOnContext(dc);
      }
      DrawFrame();
    }

    /// <summary>
    /// Shows or removes the selection frame.
    /// </summary>
    protected void DrawFrame()
    {
      if (frameStaged == null)
        return;
      if (doDrawFrame)
      {
        CountFrame();
        frameStaged.SetFrame(this, frameNW, frameSE);
        frameDrawn = true;
      }
      else if (frameDrawn)
      {
        frameStaged.ReleaseFrame(this);
        frameDrawn = false;
      }
    }

    /// <summary>
    /// Sets frameNW and frameSE around the points, padded by the stroke width.
    /// </summary>
    protected void CountFrame()
    {
      if (points.Count == 0)
        return;
      Rect bounds = new Rect(points[0], points[0]);
      foreach (Point p in points)
        bounds.Union(p);
      bounds.Inflate(realWidth, realWidth);
      frameNW = bounds.TopLeft;
      frameSE = bounds.BottomRight;
    }

    public override void CreateMarkers(MarkersLayer layer, UIElement positionholder, Controller.EditorController controller)
    {
      base.CreateMarkers(layer, positionholder, controller);
      CountFrame();
      doDrawFrame = true;
      Redraw();
    }

    public override void ReleaseMarkers()
    {
      base.ReleaseMarkers();
      doDrawFrame = false;
      Redraw();
    }
    #endregion

    #region file
    protected override bool StartWriteSelfToXML(PrivitixWriter writer, ulong zorder, ulong? siblingZorder)
    {
      writer.StartWriteShape("Pen", zorder, id);
      foreach (Point p in points)
      {
        writer.WritePoint("P", p);
      }
      return true;
    }

    public override void ReadStateFromXML(ShapeHolder holder)
    {
      points = holder.GetListOfPoints("P");
    }
    #endregion
  }
}
