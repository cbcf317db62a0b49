/*
 * Two special share targets, numbered zero and one in declaration order.
 */
namespace Garsatra.Editor.View.Components
{
    public enum SpecialShareTarget
    {
        Facebook, Twitter
    }
}
