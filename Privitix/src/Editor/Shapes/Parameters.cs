/*
 * Identifies shape parameters: width, color, line style and stroke, numbered from zero.
 */
namespace Garsatra.Editor.Shapes
{
    public enum Parameters
    {
        Width,
        Color,
        LineStyle,
        Stroke
    }
}
