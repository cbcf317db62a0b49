namespace Garsatra.Screenshot.Crop
{
	/// <summary>
	/// No selection is running: Start opens one, InitRun tries the overlays first.
	/// </summary>
	public class ReadyState : CropState
	{
		public ReadyState(CropManager manager)
			: base(manager)
		{
		}

		public override bool CanStart
		{
			get { return true; }
		}

		/// <summary>
		/// No overlay stays up here, and a caller still waiting (a cancelled or failed selection)
		/// gets its empty result.
		/// </summary>
		public override void Enter()
		{
			context.FreeWindows();
			context.FreeCallback();
		}

		public override void InitRun()
		{
			context.ChangeState(new TryState(context));
		}

		public override void Start()
		{
			context.ChangeState(new SelectingState(context));
		}
	}
}
