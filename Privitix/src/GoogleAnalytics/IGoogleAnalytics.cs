/*
 * Contract for recording one analytics event as a category, action and label.
 */
namespace Garsatra.GoogleAnalytics {
    public interface IGoogleAnalytics {
        void AppendToAnalytics(string category, string action, string label);
    }
}
