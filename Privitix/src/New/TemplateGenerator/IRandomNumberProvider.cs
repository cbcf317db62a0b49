/*
 * Source of random integers bounded by a caller-given upper limit.
 */
namespace Garsatra.New.TemplateGenerator {
    internal interface IRandomNumberProvider {
        int GetRandomNumber(int upperLimit);
    }
}
