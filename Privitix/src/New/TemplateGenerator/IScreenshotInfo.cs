/*
 * Maps a template specifier letter to text describing the captured screenshot.
 */
namespace Garsatra.New.TemplateGenerator {
    internal interface IScreenshotInfo {
        string ResolveSpecifier(string specifier);
    }
}
