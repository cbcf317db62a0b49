using Garsatra.Webcam;
using Xunit;

namespace Garsatra.Tests
{
	public class WebcamTests
	{
		static WebcamTests() { Sandbox.Init(); }

		/// The dialog's windows are WPF and do not open here: each state's Enter fails and is
		/// passed over, as ChangeState allows, so only the moves themselves are checked.
		[Fact]
		public void SnapshotDialogGoesThroughItsStatesInOrder()
		{
			var manager = WebCameraManager.Instance;
			manager.ChangeState(manager.IdleState);
			Assert.Same(manager.IdleState, manager.State);

			// From idle only the webcam command leads on, to the preview.
			manager.ChangeState(manager.TimeoutState);
			manager.ChangeState(manager.PictureReadyState);
			Assert.Same(manager.IdleState, manager.State);
			manager.Start();
			Assert.Same(manager.PreviewState, manager.State);

			// No picture without the countdown.
			manager.ChangeState(manager.PictureReadyState);
			Assert.Same(manager.PreviewState, manager.State);
			manager.ChangeState(manager.TimeoutState);
			Assert.Same(manager.TimeoutState, manager.State);
			manager.ChangeState(manager.PictureReadyState);
			Assert.Same(manager.PictureReadyState, manager.State);

			// A retake goes back to the preview, not straight into a countdown; closing ends idle.
			manager.ChangeState(manager.TimeoutState);
			Assert.Same(manager.PictureReadyState, manager.State);
			manager.ChangeState(manager.PreviewState);
			Assert.Same(manager.PreviewState, manager.State);
			manager.ChangeState(manager.IdleState);
			Assert.Same(manager.IdleState, manager.State);
		}
	}
}
