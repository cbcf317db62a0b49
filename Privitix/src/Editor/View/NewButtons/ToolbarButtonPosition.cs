/*
 * Placement of a toolbar button: left, center, right or all round.
 */
namespace Garsatra.Editor.View.NewButtons
{
    public enum ToolbarButtonPosition
    {
        Left, Center, Right, AllRound
    }
}
