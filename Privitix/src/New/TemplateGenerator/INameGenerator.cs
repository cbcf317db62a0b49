/*
 * Turns a file name template into a concrete name string.
 */
namespace Garsatra.New.TemplateGenerator {
    internal interface INameGenerator {
        string CreateName(string template);
    }
}
