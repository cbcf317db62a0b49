using System;
using System.IO;
using System.Threading;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Native;
using Garsatra.Notifications;

namespace Garsatra.Commands
{
	/// <summary>
	/// After a recording: merges the recorded tracks off the main thread, releases the recorder and
	/// opens the clip for review.
	/// </summary>
	public class ProcessVideoCommand : MainCommand
	{
		private RecordingFacade facade;

		public ProcessVideoCommand(RecordingFacade theFacade)
		{
			facade = theFacade;
		}

		protected override void ImplementCommand()
		{
			NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Text(Phrases.Video_ProcessingVideo));
			// Merging can take long, so it runs on a pool thread. The command finishes from there,
			// not here.
			ThreadPool.QueueUserWorkItem(obj => Process());
		}

		private void Process()
		{
			string file = null;
			try
			{
				facade.Postprocess();
				// file stays null when Postprocess throws, which leads to the error notice below.
				file = facade.FilePath;
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("ProcessVideoCommand", ex);
			}
			finally
			{
				// The recorder is released whether or not merging worked. Its extension and MIME
				// type are still read below.
				facade.Dispose();
			}

			if (!string.IsNullOrEmpty(file) && File.Exists(file))
			{
				new ShowVideoCommand(file, facade.ExtensionWitoutDot, facade.MimeType).Execute();
			}
			else
			{
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Text(Phrases.Video_ErrorProcessingVideo));
			}
			// Raised after either outcome.
			RaiseCommandFinished();
		}
	}
}
