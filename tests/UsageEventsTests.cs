extern alias Privitix;
using System.Linq;
using Garsatra.Analytics;
using Garsatra.CommonContextMenu;
using Garsatra.Webcam;
using Newtonsoft.Json.Linq;
using Xunit;
using LibrarySettings = Privitix::Garsatra.Properties.Settings;

namespace Garsatra.Tests
{
	public class UsageEventsTests
	{
		static UsageEventsTests() { Sandbox.Init(); }

		/// The webcam dialog's windows are WPF and do not open here; its states still move and
		/// report the dialog opened from the tray and closed again.
		[Fact]
		public void TheWebcamDialogReportsItsOpeningAndClosing()
		{
			var manager = WebCameraManager.Instance;
			manager.ChangeState(manager.IdleState);
			using (var service = new FormListener())
			{
				LibrarySettings.Default.ServiceAddress = service.Address;
				try
				{
					new WebcamCommand().Execute(null);
					manager.ChangeState(manager.IdleState);
					MSAnalyticsManager.Instance.Stop();

					var names = JArray.Parse(service.Next().Form["events"]).Select(e => (string)e["name"]).ToList();
					Assert.Equal(new[] { "WebcamControlOpen", "WebcamControlClose" }, names.Skip(names.Count - 2));
				}
				finally
				{
					LibrarySettings.Default.ServiceAddress = "";
				}
			}
		}
	}
}
