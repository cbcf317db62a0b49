using System.Windows.Media.Imaging;
using Garsatra.Files;
using Garsatra.Native;

namespace Garsatra.Commands
{
	/// <summary>
	/// Carries a new screenshot from a shot command to what follows it.
	/// </summary>
	public class ScreenshotFinishedEventArgs : CommandFinishedEventArgs
	{
		public BitmapSource Picture { get; private set; }
		public FileTitle Title { get; private set; }
		public AreaAdvising AreaAdvising { get; private set; }

		public ScreenshotFinishedEventArgs(BitmapSource picture, FileTitle title, AreaAdvising advising)
		{
			Picture = picture;
			Title = title;
			AreaAdvising = advising;
		}
	}
}
