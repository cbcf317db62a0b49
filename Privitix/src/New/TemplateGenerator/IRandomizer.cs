/*
 * Supplies one random character at a time for generated names.
 */
namespace Garsatra.New.TemplateGenerator {
    internal interface IRandomizer {
        char GetRandomLetterOrDigit();
    }
}
