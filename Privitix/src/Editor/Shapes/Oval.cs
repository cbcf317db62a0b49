/*
 * Reuses the Rectangle drag and handles, so the two points span the box the ellipse fills and
 * Shift gives a circle. It changes only how that box is stored, as a centre and radii, and how the
 * outline is drawn.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Garsatra.Editor.Parameters;

namespace Garsatra.Editor.Shapes
{
  /// <summary>
  /// An ellipse inside the dragged rectangle; with Shift held it is a circle.
  /// </summary>
  public class Oval : Rectangle
  {
    public Oval(ShapeParameters pars, double scale, double scaleX, double scaleY, uint shapeid)
      : base(pars, scale, scaleX, scaleY, shapeid)
    {
    }

    public Oval(ShapeParameters pars, double realWidth, uint shapeid, bool useRealWidth)
      : base(pars, realWidth, shapeid, useRealWidth)
    {
    }

    public override string ToString()
    {
      return "oval";
    }

    protected override string XMLName
    {
      get { return "Oval"; }
    }

    public override ShapeGeometry CreateShapeGeometry()
    {
      // Abs keeps the radii positive whatever the drag direction; e.g. start (10,40), end (30,20)
      // gives centre (20,30), radii 10 and 10.
      return new Files.OvalGeometry()
      {
        Xcenter = (realStart.X + realEnd.X) / 2,
        Ycenter = (realStart.Y + realEnd.Y) / 2,
        Xrad = Math.Abs(realEnd.X - realStart.X) / 2,
        Yrad = Math.Abs(realEnd.Y - realStart.Y) / 2
      };
    }

    public override void ApplyGeometry(ShapeGeometry geometry)
    {
      Files.OvalGeometry oval = geometry as Files.OvalGeometry;
      if (oval != null)
      {
        // The box comes back as top-left and bottom-right corners, so the example above returns as
        // (10,20) and (30,40).
        realStart = new Point(oval.Xcenter - oval.Xrad, oval.Ycenter - oval.Yrad);
        realEnd = new Point(oval.Xcenter + oval.Xrad, oval.Ycenter + oval.Yrad);
        Changed();
      }
    }

    protected override Geometry CreateOutline()
    {
      Rect bounds = new Rect(ToDrawing(realStart), ToDrawing(realEnd));
      return new EllipseGeometry(bounds);
    }
  }
}
