using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using Garsatra.Files;
using Garsatra.Logs;
using Garsatra.Server;

namespace Garsatra.Commands
{
	/// <summary>
	/// Opens a picture in an outside program: the picture goes to a temporary PNG file, whose
	/// name fills the program's command template ({0}). The finished event tells whether the
	/// program started.
	/// </summary>
	public class RunInExternalEditorCommand : MainCommand
	{
		private BitmapSource picture;
		private FileTitle title;
		private string commandTemplate;

		public RunInExternalEditorCommand(BitmapSource thePicture, FileTitle theTitle, string theCommandTemplate)
		{
			picture = thePicture;
			title = theTitle;
			commandTemplate = theCommandTemplate;
		}

		protected override void ImplementCommand()
		{
			bool isStarted = false;
			try
			{
				PngBitmapEncoder encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(picture));
				using (MemoryStream stream = new MemoryStream())
				{
					encoder.Save(stream);
					// The file stays for the program to use.
					TempImageFile file = new TempImageFile(stream.ToArray());
					Start(string.Format(commandTemplate, file.FilePath));
				}
				isStarted = true;
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("RunInExternalEditorCommand.ImplementCommand(" + title.Name + ")", ex);
			}
			RaiseCommandFinished(new ExternalRunEventArgs(isStarted));
		}

		/// <summary>
		/// A command that is an .exe path, bare or quoted, and its arguments start that program;
		/// anything else goes to the shell as it is.
		/// </summary>
		private static void Start(string command)
		{
			Match m = Regex.Match(command, @"^(?<name>.+?\.(?i:exe))(?: (?<args>.*))?$|^""(?<name>.+?\.(?i:exe))""(?: (?<args>.*))?$");
			if (m.Success)
				Process.Start(m.Groups["name"].Value, m.Groups["args"].Value);
			else
				Process.Start(command);
		}
	}

	/// <summary>
	/// Tells whether the outside program started.
	/// </summary>
	public class ExternalRunEventArgs : CommandFinishedEventArgs
	{
		public bool isSuccessfulRun;

		public ExternalRunEventArgs(bool succeeded)
		{
			isSuccessfulRun = succeeded;
		}
	}
}
