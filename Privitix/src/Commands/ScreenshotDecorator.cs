/*
 * Wraps a shot command. The handler is attached before Execute and detached on the first finish,
 * then the subclass handles the result before this command raises its own finish.
 */
namespace Garsatra.Commands
{
	public abstract class ScreenshotDecorator : ShotCommand
	{
		private ShotCommand wrappedshotCommand;

		public ScreenshotDecorator(ShotCommand shotCommand)
		{
			wrappedshotCommand = shotCommand;
		}

		protected override void ImplementCommand()
		{
			wrappedshotCommand.CommandFinished += ShotFinished;
			wrappedshotCommand.Execute();
		}

		private void ShotFinished(object sender, CommandFinishedEventArgs e)
		{
			wrappedshotCommand.CommandFinished -= ShotFinished;

			HandleShotFinished(sender, e);
			RaiseCommandFinished();
		}

		protected abstract void HandleShotFinished(object sender, CommandFinishedEventArgs e);
	}
}
