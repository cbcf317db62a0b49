/*
 * Uploads images and files to an Amazon S3 bucket, taking the credentials, bucket, region, key
 * prefix and base URL from SettingsManager and decrypting the secret key with DataProtector. Each
 * upload first runs EnsureBucketAvailable, which can replace and save S3_Region. It then builds an
 * object key from the prefix and a transliterated, dash-joined name, and uploads while
 * request_Percent forwards progress to a notification. On success it formats the public URL and
 * records the item through a latest-uploads command. Failures are logged and reported only through
 * the return value. notificationIndex links each upload to its progress callback.
 */
using System;
using System.Collections.Generic;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Files;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.Transport;
using Garsatra.Transport.S3;

namespace Garsatra.Server
{
	public class S3Uploader : Uploader
	{
		/// <summary>
		/// Set just before each upload starts and read by request_Percent to find the notification
		/// to update.
		/// </summary>
		private int notificationIndex;
		#region CheckConnection
		/// <summary>
		/// Lists the account's buckets using the stored credentials, "/" as the path and the stored
		/// region. It returns true only when the configured bucket name is among them, and any
		/// exception is logged and gives false.
		/// </summary>
		public static bool CheckConnection()
		{
			//Collection of buckets
			List<string> allBuckets;

			var result = false;
			try
			{
				//Creating a simple get request to the amazon
				var amazonS3ListBucketsRequest = new S3ListBucketsRequest();

				//Get all buckets
				allBuckets = amazonS3ListBucketsRequest.ListBuckets(new AmazonRequestSettings(
				SettingsManager.Instance.S3_AccessId, DataProtector.Decrypt(SettingsManager.Instance.S3_SecretId), "/", SettingsManager.Instance.S3_Region));

				//If bucket list contains needed bucket, it is a success
				result = allBuckets.Contains(SettingsManager.Instance.S3_BucketName);
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("S3Uploader.CheckConnection", ex);

				//Else some error happened
				result = false;
			}

			return result;
		}
		#endregion

		#region MakeBucketPath
		/// <summary>
		/// For example, "shot" and "png" are joined into "shot.png" before the prefix is added.
		/// </summary>
		private static string MakeBucketPath(string fileName, string extensionWithoutDot)
		{
			return MakeBucketPath(fileName + "." + extensionWithoutDot);
		}

		private static string MakeBucketPath(string fileNameWithExtension)
		{
			var prefix = SettingsManager.Instance.S3_Path;
			// A prefix "images" becomes "images/", giving a key such as "images/my-shot.png". An
			// empty prefix becomes "/", giving "/my-shot.png", which is why the URL code trims
			// leading slashes.
			if (!prefix.EndsWith("/"))
			{
				prefix = prefix + "/";
			}
			return prefix + PrepareFileName(fileNameWithExtension);
		}
		#endregion

		#region PrepareFileName(string title)
		/// <summary>
		/// Transliterates the name, then turns spaces into dashes, so keys and URLs contain no
		/// spaces.
		/// </summary>
		private static string PrepareFileName(string title)
		{
			return NameTranslator.ReplaceSpacesWithDashes(NameTranslator.Translit(title));
		}
		#endregion

		#region Send
		public ImplementResult Send(byte[] pngbuffer, FileTitle thetitle, string extension, string formatToSend, bool fromEditor, string folderid, out int errorcode, out string url, out bool allowmodify)
		{
			// The result stays Fail, and url stays null, unless the upload call returns without
			// throwing.
			var uploadresult = ImplementResult.Fail;
			errorcode = 0;
			allowmodify = false;
			url = null;

			try
			{
				// Runs before the settings are read because it may change S3_Region. It logs its
				// own failures instead of throwing, so the upload is still attempted when no
				// region was confirmed.
				EnsureBucketAvailable();

				var bucketName = SettingsManager.Instance.S3_BucketName;
				var accessId = SettingsManager.Instance.S3_AccessId;
				var secretId = DataProtector.Decrypt(SettingsManager.Instance.S3_SecretId);
				var filename = MakeBucketPath(thetitle.ToFileName(), extension);
				var bucketAddress = SettingsManager.Instance.S3_BucketAddress;

				//Creating arguments for query
				var amazonUploadArguments = new AmazonPNGUploadSettings(pngbuffer, extension, bucketName, bucketAddress, accessId, secretId, filename);
				//Creating file upload query
				var amazonuploadrequest = new S3UploadRequest();

				// The index is stored before the handler is attached, so every progress report
				// goes to this notification.
				notificationIndex = NotificationManager.Instance.ShowProgress("");
				amazonuploadrequest.Percent += request_Percent;
				try
				{
					amazonuploadrequest.UploadFile(amazonUploadArguments);
				}
				finally
				{
					// The finally block detaches the handler and hides the progress even when
					// UploadFile throws. The exception then reaches the outer catch.
					amazonuploadrequest.Percent -= request_Percent;
					NotificationManager.Instance.HideProgress(notificationIndex);
				}
				// Success is set before the URL and history steps, so an exception in them is
				// logged but the method still returns Success.
				uploadresult = ImplementResult.Success;
				// Trimming the leading slash keeps an empty-prefix key such as "/my-shot.png" from
				// producing a double slash after the base URL.
				url = UploadFormatter.FormatBaseUrl(SettingsManager.Instance.S3_BaseURL, filename.TrimStart('/'));
				var command = new AddPictureToLatestCommand(thetitle.ToPureNameWithoutDate(), DateTime.Now, pngbuffer, extension, url);
				command.Execute();
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("S3Uploader.Send", ex);
			}
			return uploadresult;
		}
		#endregion

		#region SendFile
		/// <summary>
		/// Follows the same flow as Send but reads the upload from filePath on disk. Any failure
		/// leaves the result at Incorrect rather than Fail.
		/// </summary>
		public ImplementResult SendFile(string filePath, string fileName, string folderId, out string url)
		{
			var uploadresult = ImplementResult.Incorrect;
			url = null;

			try
			{
				EnsureBucketAvailable();

				var bucketName = SettingsManager.Instance.S3_BucketName;
				var accessId = SettingsManager.Instance.S3_AccessId;
				var secretId = DataProtector.Decrypt(SettingsManager.Instance.S3_SecretId);
				// fileName is expected to carry its extension already, because none is appended
				// here.
				var keyName = MakeBucketPath(fileName);
				var bucketAddress = SettingsManager.Instance.S3_BucketAddress;

				var amazonUploadArguments = new AmazonFileUploadSettings(filePath, bucketName, bucketAddress, accessId, secretId, keyName);
				var amazonuploadrequest = new S3UploadRequest();

				notificationIndex = NotificationManager.Instance.ShowProgress("");
				amazonuploadrequest.Percent += request_Percent;
				try
				{
					amazonuploadrequest.UploadFile(amazonUploadArguments);
				}
				finally
				{
					amazonuploadrequest.Percent -= request_Percent;
					NotificationManager.Instance.HideProgress(notificationIndex);
				}

				uploadresult = ImplementResult.Success;
				url = UploadFormatter.FormatBaseUrl(SettingsManager.Instance.S3_BaseURL, keyName.TrimStart('/'));
				var command = new AddFileToLatestCommand(fileName, DateTime.Now, url);
				command.Execute();
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("S3Uploader.SendFile", ex);
			}			
			return uploadresult;
		}
		#endregion

		#region EnsureBucketAvailable
		/// <summary>
		/// Tries to confirm that the bucket is reachable: first by bucket address with the stored
		/// region, then by bucket name, then by name across a fixed list of regions. The first
		/// success sets S3_RegionApproved and saves, so later calls return at once. Every failure
		/// is logged and the method never throws.
		/// </summary>
		private void EnsureBucketAvailable()
		{
			//if automatic endpoint resolving worked, no need to check explicitly
			try
			{
				if (SettingsManager.Instance.S3_RegionApproved)
				{
					return;//skip other checks
				}
				//resolving by bucket address
				var s3HeadBucketRequest = S3HeadBucketRequest.CreateWithAddress(SettingsManager.Instance.S3_BucketAddress, SettingsManager.Instance.S3_Region);
				var accessId = SettingsManager.Instance.S3_AccessId;
				var secretKey = DataProtector.Decrypt(SettingsManager.Instance.S3_SecretId);
				if (s3HeadBucketRequest.CheckBucketAvailable(accessId, secretKey))
				{
					SettingsManager.Instance.S3_RegionApproved = true;
					SettingsManager.Instance.Save();
					return;
				}

			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("S3Uploader.EnsureBucketAvailable", ex);
			}
			//next try resolving by resolved region from bucket name
			try
			{
				//resolving by bucket name
				var s3HeadBucketRequest = S3HeadBucketRequest.CreateWithBucketName(SettingsManager.Instance.S3_BucketName, SettingsManager.Instance.S3_Region);
				var accessId = SettingsManager.Instance.S3_AccessId;
				var secretKey = DataProtector.Decrypt(SettingsManager.Instance.S3_SecretId);
				if (s3HeadBucketRequest.CheckBucketAvailable(accessId, secretKey))
				{
					SettingsManager.Instance.S3_RegionApproved = true;
					SettingsManager.Instance.Save();
					return;
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("S3Uploader.EnsureBucketAvailable", ex);
			}

			//last chance - providing default set of regions
			var defaultRegions = new string[] {
				"us-east-1",
				"us-west-2",
				"us-west-1",
				"eu-west-1",
				"eu-central-1",
				"ap-southeast-1",
				"ap-southeast-2",
				"ap-northeast-1",
				"sa-east-1" };
			// Each candidate is written into S3_Region before it is tried, and the loop stops at
			// the first reachable one. If none answers, the in-memory region is left at
			// "sa-east-1" and nothing is saved here.
			foreach (var region in defaultRegions)
			{
				try
				{
					SettingsManager.Instance.S3_Region = region;//trying to connect
					var s3HeadBucketRequest = S3HeadBucketRequest.CreateWithBucketName(SettingsManager.Instance.S3_BucketName, SettingsManager.Instance.S3_Region);
					var accessId = SettingsManager.Instance.S3_AccessId;
					var secretKey = DataProtector.Decrypt(SettingsManager.Instance.S3_SecretId);
					if (s3HeadBucketRequest.CheckBucketAvailable(accessId, secretKey))
					{
						SettingsManager.Instance.S3_RegionApproved = true;
						SettingsManager.Instance.Save();
						break;
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.WriteExceptionToLog("S3Uploader.EnsureBucketAvailable", ex);
				}
			}
		}
		#endregion
		/// <summary>
		/// Scales the reported value by 100, so 0.25 shows as 25 on the progress notification.
		/// </summary>
		private void request_Percent(double value)
		{
			NotificationManager.Instance.SetProgress(notificationIndex, value * 100);
		}
	}
}
