/*
 * Analytics contract that adds Start and Stop to the event-recording method.
 */
namespace Garsatra.GoogleAnalytics.NET {
    public interface INETGoogleAnalytics : IGoogleAnalytics {
        void Start();
        void Stop();
    }
}
