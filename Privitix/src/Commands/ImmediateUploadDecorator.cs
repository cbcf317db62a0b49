/*
 * Wraps a shot command so that, when it finishes with a screenshot, the picture and title are
 * uploaded at once through UploadCommand; other finish arguments are ignored.
 */
namespace Garsatra.Commands
{
	public class ImmediateUploadDecorator:ScreenshotDecorator
	{
		public ImmediateUploadDecorator(ShotCommand command):base(command)
		{ }

		protected override void HandleShotFinished(object sender, CommandFinishedEventArgs e)
		{
			ScreenshotFinishedEventArgs args = e as ScreenshotFinishedEventArgs;
			if (args != null)
			{
				UploadCommand cmd = new UploadCommand(args.Picture, args.Title, false, null, null, null);
				cmd.Execute();
			}
		}
	}
}
