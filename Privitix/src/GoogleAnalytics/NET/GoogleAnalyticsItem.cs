/*
 * Plain record of one analytics event's category, action and label, with public fields and a
 * parameterless constructor so JSON deserialization can populate it.
 */
namespace Garsatra.GoogleAnalytics.NET
{
    public class GoogleAnalyticsItem
    {
        public string category;
        public string action;
        public string label;

        public GoogleAnalyticsItem()
        {
        }

        public GoogleAnalyticsItem(string category, string action, string label)
        {
            this.category = category;
            this.action = action;
            this.label = label;
        }
    }
}
