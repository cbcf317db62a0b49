using System;
using System.Globalization;
using Garsatra.Editor.Parameters;
using Garsatra.Files;

namespace Garsatra.Editor.Shapes
{
  /// <summary>
  /// One saved value of a shape parameter, as undo and the project file keep it: the parameter
  /// name (a ShapeParameters property), its value as invariant text and, for a width, the real
  /// width the shape was drawn with.
  /// </summary>
  public class ParameterHolder
  {
    public const string Width = "Width";
    public const string ShapeColor = "ShapeColor";
    public const string ShapeLineStyle = "ShapeLineStyle";
    public const string HasShadow = "HasShadow";

    public readonly string Name;
    public readonly string Value;
    public readonly double? RealWidth;

    public ParameterHolder(string name, string value, double? realWidth)
    {
      Name = name;
      Value = value;
      RealWidth = realWidth;
    }

    /// <summary>
    /// Rebuilds a holder from file text, which carries no parameter name: a real width means a
    /// width, "#AARRGGBB" a colour, a LineStyle name a line style, true/false the shadow switch,
    /// any other number a width.
    /// </summary>
    public static ParameterHolder Create(string value, string realWidth)
    {
      value = value.Trim();
      if (realWidth != null)
      {
        return new ParameterHolder(Width, value, double.Parse(realWidth, NumberFormatInfo.InvariantInfo));
      }
      bool flag;
      if (value.StartsWith("#"))
      {
        return new ParameterHolder(ShapeColor, value, null);
      }
      if (Array.IndexOf(Enum.GetNames(typeof(LineStyle)), value) >= 0)
      {
        return new ParameterHolder(ShapeLineStyle, value, null);
      }
      if (bool.TryParse(value, out flag))
      {
        return new ParameterHolder(HasShadow, flag.ToString(), null);
      }
      double.Parse(value, NumberFormatInfo.InvariantInfo);
      return new ParameterHolder(Width, value, null);
    }

    public double WidthValue
    {
      get { return double.Parse(Value, NumberFormatInfo.InvariantInfo); }
    }

    /// <summary>
    /// Writes the value as a Shape child of the current element.
    /// </summary>
    public void ToXML(uint shapeId, PrivitixWriter writer)
    {
      if (RealWidth.HasValue)
      {
        writer.WriteShapeAndWidth(shapeId, WidthValue, RealWidth.Value);
      }
      else
      {
        writer.WriteShapeAndParameter(shapeId, Value);
      }
    }

    /// <summary>
    /// Writes the value as its own element.
    /// </summary>
    public void ToXML(string element, PrivitixWriter writer)
    {
      if (RealWidth.HasValue)
      {
        writer.WriteWidth(element, WidthValue, RealWidth.Value);
      }
      else
      {
        writer.WritePureString(element, Value);
      }
    }
  }
}
