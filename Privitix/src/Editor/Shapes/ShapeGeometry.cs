using Garsatra.Files;

namespace Garsatra.Editor.Shapes
{
  /// <summary>
  /// The handle-editable geometry of a shape in image coordinates, kept by undo and written to
  /// the project file. The kinds live in Garsatra.Files.
  /// </summary>
  public abstract class ShapeGeometry
  {
    public abstract void SaveToXML(string element, PrivitixWriter writer);
  }
}
