/*
 * Keeps a straight segment as two points in real coordinates, set by the drag, by the two handles
 * or by a stored LineGeometry, and draws it through ToDrawing. Every change goes through Changed,
 * which first calls the PointsChanged hook.
 */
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
  /// A straight line from the point where the drag started to where it ends. With Shift held
  /// the direction snaps to steps of 45 degrees. Each end has a handle.
  /// </summary>
  public class Line : TwoPointShape
  {
    public Line(ShapeParameters pars, double scale, double scaleX, double scaleY, uint shapeid)
      : base(pars, scale, scaleX, scaleY, shapeid)
    {
      AddToGoogleAnalytics();
    }

    public Line(ShapeParameters pars, double realWidth, uint shapeid, bool useRealWidth)
      : base(pars, realWidth, shapeid, useRealWidth)
    {
    }

    public override string ToString()
    {
      return "line";
    }

    /// <summary>
    /// Called whenever an end moves.
    /// </summary>
    protected virtual void PointsChanged()
    {
    }

    /// <summary>
    /// The end for a dragged point: snapped to 45 degrees when modified.
    /// </summary>
    protected virtual Point CorrectEnd(Point position)
    {
      // Unmodified lines keep the pointer position exactly.
      if (!modified)
        return position;
      Vector v = position - realStart;
      double step = Math.PI / 4;
      // Rounds the direction to the nearest multiple of 45 degrees and keeps the length; e.g.
      // start (0,0), pointer (10,9): atan2 gives about 0.73 rad, 0.73 / 0.785 rounds to 1, so the
      // end becomes about (9.51, 9.51), still 13.45 long.
      double angle = Math.Round(Math.Atan2(v.Y, v.X) / step) * step;
      return realStart + new Vector(Math.Cos(angle), Math.Sin(angle)) * v.Length;
    }

    protected override void Changed()
    {
      // Subclasses hear of the move before the base handles the change.
      PointsChanged();
      base.Changed();
    }

    #region input
    public override void CreateShape(Point position, ModifierKeys mods, double scale, GlowStage glowLayer = null)
    {
      realStart = realEnd = lastPosition = position;
      // Both ends coincide here, so no snapping is needed yet.
      modified = (mods & ModifierKeys.Shift) == ModifierKeys.Shift;
      Changed();
    }

    public override void DragMove(Point position, ModifierKeys mods)
    {
      lastPosition = position;
      // Shift is read on every move and must be set before CorrectEnd, which reads it.
      modified = (mods & ModifierKeys.Shift) == ModifierKeys.Shift;
      realEnd = CorrectEnd(position);
      Changed();
    }
    #endregion

    #region move and geometry
    public override ShapeGeometry CreateShapeGeometry()
    {
      return new Files.LineGeometry() { startPoint = realStart, endPoint = realEnd };
    }

    public override void ApplyGeometry(ShapeGeometry geometry)
    {
      Files.LineGeometry line = geometry as Files.LineGeometry;
      // A geometry of another kind is ignored.
      if (line != null)
      {
        realStart = line.startPoint;
        realEnd = line.endPoint;
        Changed();
      }
    }

    protected override void AddMarkers()
    {
      // Start then end, matching the indices in PlaceMarkers; handle drags are not snapped.
      AddMarker(p => { realStart = p; Changed(); }, Cursors.Cross);
      AddMarker(p => { realEnd = p; Changed(); }, Cursors.Cross);
    }

    protected override void PlaceMarkers()
    {
      SetMarker(0, realStart);
      SetMarker(1, realEnd);
    }
    #endregion

    protected override Geometry CreateOutline()
    {
      // The media LineGeometry is named in full because Files has a class of the same name.
      return new System.Windows.Media.LineGeometry(ToDrawing(realStart), ToDrawing(realEnd));
    }

    protected override string XMLName
    {
      get { return "Line"; }
    }
  }
}
