/*
 * Lists the S3 buckets for the stored credentials and region on a pool thread and, when at least
 * one is found, stores the list in settings on the UI thread. A null or empty list, or any
 * exception, shows a failure notification instead. This command raises no CommandFinished.
 */
using System;
using System.Collections.Generic;
using Garsatra.AppSettings;
using System.Threading;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.Language;
using Garsatra.Transport.S3;

namespace Garsatra.Commands
{
	public class LoadS3BucketsCommand:MainCommand
	{
		private List<string> buckets;
		protected override void ImplementCommand()
		{
			ThreadPool.QueueUserWorkItem(LoadBuckets);
		}

		private void LoadBuckets(object state)
		{
			bool amIOk = false;

			try
			{
				S3ListBucketsRequest req = new S3ListBucketsRequest();
				buckets = req.ListBuckets(
					new AmazonRequestSettings(
						SettingsManager.Instance.S3_AccessId,
						DataProtector.Decrypt(SettingsManager.Instance.S3_SecretId),
						"/",
						SettingsManager.Instance.S3_Region)
					);

				if (buckets != null && buckets.Count > 0)
				{
					amIOk = true;
					// The field keeps the list for FillBucketsValues, which assigns it on the UI
					// thread.
					MainCommand.ExecuteInMainThread(FillBucketsValues);
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("LoadS3BucketsCommand.LoadBuckets", ex);
			}
			
			
			if (!amIOk)
			{
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailListS3Buckets, 2);
			}
		}

		private void FillBucketsValues()
		{
			SettingsManager.Instance.S3_Buckets = buckets;
		}
	}
}
