/*
 * Saves the last screenshot by passing a caller-supplied writer a fixed path under the local
 * application data folder and creating the folder when it is missing; errors from the path or the
 * writer are logged, not thrown.
 */
using System;
using Garsatra.Files;
using Garsatra.SystemTools;
using System.IO;
using System.Windows;
using Garsatra.Logs;

namespace Garsatra.Commands
{
	public class LastScreenshotSaveCommand : MainCommand
	{
		private FileWriter writer;

		public delegate void FileWriter(string path);

		public LastScreenshotSaveCommand(FileWriter theWriter)
		{
			writer = theWriter;
		}

		protected override void ImplementCommand()
		{
			try
			{
				writer(PreparePathForLastXML());
				Logger.Instance.WriteMessageToLog("LastScreenshotSaveCommand", "Last screenshot saved");
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("LastScreenshotSaveCommand.ImplementCommand", ex);
			}
		}

		/// <summary>
		/// Static, so the same path can be computed without a command instance, giving
		/// LocalApplicationData\Garsatra\LastScreenshot\last.privitix.
		/// </summary>
		public static string PreparePathForLastXML()
		{
			string dir = Path.Combine(
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garsatra"),
				"LastScreenshot");

			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}

			return Path.Combine(dir, "last.privitix");
		}
	}
}
