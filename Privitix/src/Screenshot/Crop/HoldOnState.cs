using System;
using System.Windows.Threading;
using Garsatra.Logs;

namespace Garsatra.Screenshot.Crop
{
	/// <summary>
	/// The selection is frozen (Alt on release): the overlays count down, and then the area is
	/// answered as AreaWithCursor, to be taken from the screen as it is at that moment. Cancelling
	/// meanwhile stops the countdown.
	/// </summary>
	public class HoldOnState : CropState
	{
		/// <summary>
		/// The countdown starts from this number; the area is answered when it reaches 1, after
		/// Seconds - 1 seconds, as the badge's sweep ends.
		/// </summary>
		public const int Seconds = 5;

		private DispatcherTimer timer;

		public HoldOnState(CropManager manager)
			: base(manager)
		{
		}

		public override void Enter()
		{
			timer = new DispatcherTimer();
			timer.Interval = TimeSpan.FromSeconds(Seconds - 1);
			timer.Tick += Handle_Timer;
			timer.Start();
		}

		public override void Exit()
		{
			timer.Stop();
		}

		public override void InitRun()
		{
			Logger.Instance.WriteMessageToLog("HoldOnState.InitRun", "Someone called InitRun when holding on");
		}

		private void Handle_Timer(object sender, EventArgs e)
		{
			timer.Stop();
			context.FreeWindows();

			CropResult result = new CropResult();
			result.type = CropResultType.AreaWithCursor;
			result.position = context.basePosition;
			result.secondPosition = context.currentPosition;

			context.SendResponse(result);
			context.ChangeState(new ReadyState(context));
		}
	}
}
