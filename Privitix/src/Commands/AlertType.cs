/*
 * Alert kinds, including None; values follow declaration order from zero.
 */
namespace Garsatra.Commands
{
    public enum AlertType
    {
        Error, Information, Exclamation, None
    }
}
