/*
 * No-op analytics implementation whose methods ignore their arguments, used as the default before
 * real analytics starts.
 */
namespace Garsatra.GoogleAnalytics.NET
{
    public class NullAnalytics : INETGoogleAnalytics
    {
        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void AppendToAnalytics(string category, string action, string label)
        {
        }
    }
}
