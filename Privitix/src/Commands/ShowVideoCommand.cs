using System;
using System.Windows;
using Garsatra.VideoShare;

namespace Garsatra.Commands
{
	/// <summary>
	/// Opens the review window of a recorded clip on the main thread. Before Windows 7 the media
	/// element cannot play the recorder's H.264 clips, so the window without a player opens.
	/// </summary>
	public class ShowVideoCommand : MainCommand
	{
		private string file;
		private string extension;
		private string mime;

		public ShowVideoCommand(string theFile, string theExtension, string theMime)
		{
			file = theFile;
			extension = theExtension;
			mime = theMime;
		}

		protected override void ImplementCommand()
		{
			ExecuteInMainThread(() =>
			{
				Window window = Environment.OSVersion.Version < new Version(6, 1)
					? (Window)new VideoShareWindowXP(file, extension, mime)
					: new VideoShareWindow(file, extension, mime);
				window.Show();
				window.Activate();
			});
			RaiseCommandFinished();
		}
	}
}
