/*
 * Three-way outcome of a server operation: success, incorrect or fail.
 */
namespace Garsatra.Server {
    public enum ImplementResult {
        Success,
        Incorrect,
        Fail
    }
}
