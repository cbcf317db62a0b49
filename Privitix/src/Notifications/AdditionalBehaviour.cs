/*
 * Delegate shape for an extra action taking one untyped state object.
 */
namespace Garsatra.Notifications {
    public delegate void AdditionalBehaviour(object state);
}
