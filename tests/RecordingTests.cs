using System.IO;
using System.Windows;
using Garsatra.AppSettings;
using Garsatra.Native;
using Garsatra.PrivitixVideo;
using Garsatra.Streaming.Recording;
using Xunit;

namespace Garsatra.Tests
{
	/// The recorder and mixer are Windows COM components, and creating one aborts Mono, so the
	/// recorder is never set up (Init) here.
	public class RecordingTests
	{
		static RecordingTests() { Sandbox.Init(); }

		[Fact]
		public void RecordingsGoToTheChosenFolderOrToGarsatraVideo()
		{
			SettingsManager.Instance.VideoSavePath = "";
			string folder = new RecordFolder().GetRecordFolder();
			Assert.Equal(Path.Combine(Sandbox.LocalAppData, "Garsatra", "Video"), folder);
			Assert.True(Directory.Exists(folder));

			string chosen = Path.Combine(Sandbox.Root, "clips");
			SettingsManager.Instance.VideoSavePath = chosen;
			try
			{
				Assert.Equal(chosen, new RecordFolder().GetRecordFolder());
				Assert.True(Directory.Exists(chosen));
			}
			finally
			{
				SettingsManager.Instance.VideoSavePath = "";
			}
		}

		[Fact]
		public void CallsOnARecorderThatIsNotThereReportFailure()
		{
			using (var facade = new RecordingFacade())
			{
				Assert.False(facade.Start(new Int32Rect(0, 0, 800, 600), new AudioCaptureDevice(), new AudioCaptureDevice(), 1, 3));
				// The recording window changes its timer only when these succeed.
				Assert.False(facade.Pause());
				Assert.False(facade.Resume());
			}
		}
	}
}
