/*
 * Stroke pattern for editor lines, either solid or dashed, numbered zero and one.
 */
namespace Garsatra.Editor.Parameters {
    public enum LineStyle {
        Solid,
        Dashed
    };
}
