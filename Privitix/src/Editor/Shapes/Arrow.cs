using System.Windows;
using System.Windows.Media;
using Garsatra.Editor.Parameters;

namespace Garsatra.Editor.Shapes
{
  /// <summary>
  /// A line with a filled head where the drag ended; drawn with Shift held, the head sits where
  /// the drag started.
  /// </summary>
  public class Arrow : Line
  {
    public Arrow(ShapeParameters pars, double scale, double scaleX, double scaleY, uint shapeid)
      : base(pars, scale, scaleX, scaleY, shapeid)
    {
    }

    public Arrow(ShapeParameters pars, double realWidth, uint shapeid, bool useRealWidth)
      : base(pars, realWidth, shapeid, useRealWidth)
    {
    }

    public override string ToString()
    {
      return "arrow";
    }

    protected override string XMLName
    {
      get { return "Arrow"; }
    }

    /// <summary>
    /// Shift turns the arrow round instead of snapping its angle.
    /// </summary>
    protected override Point CorrectEnd(Point position)
    {
      return position;
    }

    private double HeadLength
    {
      get { return DrawingWidth * 3 + 8; }
    }

    /// <summary>
    /// Tail and tip in drawing coordinates, with the direction from one to the other; false for
    /// an arrow of no length.
    /// </summary>
    private bool GetEnds(out Point tail, out Point tip, out Vector direction)
    {
      tail = ToDrawing(modified ? realEnd : realStart);
      tip = ToDrawing(modified ? realStart : realEnd);
      direction = tip - tail;
      if (direction.Length < 0.001)
        return false;
      direction.Normalize();
      return true;
    }

    /// <summary>
    /// The shaft stops inside the head, so a wide stroke does not show past the tip.
    /// </summary>
    protected override Geometry CreateOutline()
    {
      Point tail, tip;
      Vector direction;
      if (!GetEnds(out tail, out tip, out direction))
        return new System.Windows.Media.LineGeometry(tail, tip);
      double shaft = (tip - tail).Length - HeadLength / 2;
      return new System.Windows.Media.LineGeometry(tail, tail + direction * (shaft > 0 ? shaft : 0));
    }

    protected override Geometry CreateFilling()
    {
      Point tail, tip;
      Vector direction;
      if (!GetEnds(out tail, out tip, out direction))
        return null;
      Vector across = new Vector(-direction.Y, direction.X) * (DrawingWidth * 1.5 + 4);
      Point back = tip - direction * HeadLength;
      StreamGeometry head = new StreamGeometry();
      using (StreamGeometryContext ctx = head.Open())
      {
        ctx.BeginFigure(tip, true, true);
        ctx.LineTo(back + across, true, true);
        ctx.LineTo(back - across, true, true);
      }
      head.Freeze();
      return head;
    }
  }
}
