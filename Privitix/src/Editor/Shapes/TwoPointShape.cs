using System.Windows;
using System.Windows.Input;
using Garsatra.Editor.Parameters;
using Garsatra.Files;

namespace Garsatra.Editor.Shapes
{
  /// <summary>
  /// A shape given by the point where the drag started and the one where it ends (a line, a
  /// rectangle and the shapes built on them): moving, redrawing after a change, and saving both
  /// points under the shape's element name.
  /// </summary>
  public abstract class TwoPointShape : Shape
  {
    protected Point realStart;
    protected Point realEnd;
    protected Point lastPosition;

    protected TwoPointShape(ShapeParameters pars, double scale, double scaleX, double scaleY, uint shapeid)
      : base(pars, scale, scaleX, scaleY, shapeid)
    {
    }

    protected TwoPointShape(ShapeParameters pars, double realWidth, uint shapeid, bool useRealWidth)
      : base(pars, realWidth, shapeid, useRealWidth)
    {
    }

    protected virtual void Changed()
    {
      Redraw();
      PlaceMarkers();
    }

    public override void ForceModificationCheck(ModifierKeys mods)
    {
      DragMove(lastPosition, mods);
    }

    public override void ApplyRealOffset(double realXoffset, double realYoffset)
    {
      Vector offset = new Vector(realXoffset, realYoffset);
      realStart += offset;
      realEnd += offset;
      Changed();
    }

    #region file
    /// <summary>
    /// The element name under which the shape is saved.
    /// </summary>
    protected abstract string XMLName { get; }

    protected override bool StartWriteSelfToXML(PrivitixWriter writer, ulong zorder, ulong? siblingZorder)
    {
      writer.StartWriteShape(XMLName, zorder, id);
      writer.WritePoint("Start", realStart);
      writer.WritePoint("End", realEnd);
      return true;
    }

    public override void ReadStateFromXML(ShapeHolder holder)
    {
      realStart = holder.GetPoint("Start");
      realEnd = holder.GetPoint("End");
    }
    #endregion
  }
}
