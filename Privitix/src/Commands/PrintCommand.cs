using System.Windows.Media.Imaging;
using Garsatra.Analytics;
using Garsatra.Printing;

namespace Garsatra.Commands
{
	/// <summary>
	/// Opens the print window on a picture, on the main thread; printing is done from there.
	/// </summary>
	public class PrintCommand : MainCommand
	{
		private BitmapSource picture;
		private string title;

		public PrintCommand(BitmapSource thePicture, string theTitle)
		{
			picture = thePicture;
			title = theTitle;
		}

		protected override void ImplementCommand()
		{
			MainCommand.ExecuteInMainThread(delegate
			{
				new PrintWindow(picture, title).Show();
			});
			AnalyticsCollector.Print();
			RaiseCommandFinished();
		}
	}
}
