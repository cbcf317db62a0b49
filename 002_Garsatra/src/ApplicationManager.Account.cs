using Garsatra.Analytics;
using Garsatra.Dropzone;

namespace Garsatra
{
    public partial class ApplicationManager
    {
        /// <summary>
        /// Shows the drop zone when IsDropzoneShown; from then on it follows that setting.
        /// </summary>
        partial void StartDropzone()
        {
            DropzoneManager.Start();
        }

        partial void ReportLogout()
        {
            AnalyticsCollector.Logout("ApplicationManager.ActionLogout");
        }
    }
}
