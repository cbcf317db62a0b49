using System;
using Garsatra.Server;
using Garsatra.Language;
using Garsatra.AppDataExchange;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.Files;
using Garsatra.Native;

namespace Garsatra.Commands
{
	public class ResnapCommand : MainCommand
	{
		private String url;

		public ResnapCommand(int fileNumber)
		{
            url = ReduceToWorkingLink(ResnapResponseManager.ReadResnapResponse(fileNumber));
		}

		protected override void ImplementCommand()
		{
            try
            {
                PictureDownloader downloader = new PictureDownloader(url);
                EditorOpenCommand command = new EditorOpenCommand(downloader.LoadPicture(), new FileTitle("From browser", DateTime.UtcNow), new Native.AreaAdvising());
                command.Execute();
            }
            catch (Exception exception)
            {
                Logger.Instance.WriteExceptionToLog("ResnapCommand.ImplementCommand", exception);
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailResnap);
            }
		}

        private string ReduceToWorkingLink(string url)
        {
            // Text without the prefix, or a null response whose StartsWith call throws, yields an
            // empty link, which is passed to the downloader as is.
            string result = "";
            try
            {
                if (url.StartsWith("garsatra://"))
                {
                    result = url.Substring("garsatra://".Length);
                }
            }
            catch
            {
                result = "";
            }
            return result;
        }
	}

}
