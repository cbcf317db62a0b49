using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.View.ProjectorComponents;
using Garsatra.Files;

namespace Garsatra.Editor.Shapes
{
  /// <summary>
  /// A rectangle between the point where the drag started and where it ends; with Shift held it
  /// is a square. Each corner has a handle.
  /// </summary>
  public class Rectangle : TwoPointShape
  {
    public Rectangle(ShapeParameters pars, double scale, double scaleX, double scaleY, uint shapeid)
      : base(pars, scale, scaleX, scaleY, shapeid)
    {
      AddToGoogleAnalytics();
    }

    public Rectangle(ShapeParameters pars, double realWidth, uint shapeid, bool useRealWidth)
      : base(pars, realWidth, shapeid, useRealWidth)
    {
    }

    public override string ToString()
    {
      return "rectangle";
    }

    #region input
    public override void CreateShape(Point position, ModifierKeys mods, double scale, GlowStage glowLayer = null)
    {
      realStart = realEnd = lastPosition = position;
      Changed();
    }

    /// <summary>
    /// With Shift the shorter side grows to the longer one.
    /// </summary>
    public override void DragMove(Point position, ModifierKeys mods)
    {
      lastPosition = position;
      modified = (mods & ModifierKeys.Shift) == ModifierKeys.Shift;
      if (modified)
      {
        Vector v = position - realStart;
        double side = Math.Max(Math.Abs(v.X), Math.Abs(v.Y));
        position = realStart + new Vector(v.X < 0 ? -side : side, v.Y < 0 ? -side : side);
      }
      realEnd = position;
      Changed();
    }
    #endregion

    #region move and geometry
    public override ShapeGeometry CreateShapeGeometry()
    {
      return new Files.RectangleGeometry() { NW = realStart, SE = realEnd };
    }

    public override void ApplyGeometry(ShapeGeometry geometry)
    {
      Files.RectangleGeometry rect = geometry as Files.RectangleGeometry;
      if (rect != null)
      {
        realStart = rect.NW;
        realEnd = rect.SE;
        Changed();
      }
    }

    /// <summary>
    /// Handles at the start corner, the end corner and the two corners that mix them.
    /// </summary>
    protected override void AddMarkers()
    {
      AddMarker(p => { realStart = p; Changed(); }, Cursors.Cross);
      AddMarker(p => { realEnd = p; Changed(); }, Cursors.Cross);
      AddMarker(p => { realStart.X = p.X; realEnd.Y = p.Y; Changed(); }, Cursors.Cross);
      AddMarker(p => { realEnd.X = p.X; realStart.Y = p.Y; Changed(); }, Cursors.Cross);
    }

    protected override void PlaceMarkers()
    {
      SetMarker(0, realStart);
      SetMarker(1, realEnd);
      SetMarker(2, new Point(realStart.X, realEnd.Y));
      SetMarker(3, new Point(realEnd.X, realStart.Y));
    }
    #endregion

    protected override Geometry CreateOutline()
    {
      return new System.Windows.Media.RectangleGeometry(new Rect(ToDrawing(realStart), ToDrawing(realEnd)));
    }

    protected override string XMLName
    {
      get { return "Rect"; }
    }
  }
}
