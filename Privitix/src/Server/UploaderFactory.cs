using Garsatra.AppSettings;

namespace Garsatra.Server
{
	/// <summary>
	/// Gives the uploader of the upload method chosen in settings.
	/// </summary>
	public static class UploaderFactory
	{
		/// <summary>
		/// UploadMethodIndex: 0 the account, 1 SFTP, 2 FTP, 3 WebDAV, 4 S3.
		/// </summary>
		public static Uploader GetUploader()
		{
			switch (SettingsManager.Instance.UploadMethodIndex)
			{
				case 1:
					return new SFTPUploader();
				case 2:
					return new FTPUploader();
				case 3:
					return new WebDAVUploader();
				case 4:
					return new S3Uploader();
				default:
					return new ToGarsatraUploader();
			}
		}
	}
}
