using System.IO;
using Garsatra.AppSettings;

namespace Garsatra.Transport.S3
{
    /// <summary>
    /// What an S3 upload sends: the bucket, the body with its length, type and SHA-256, and the
    /// progress of writing it. The region is the one in settings.
    /// </summary>
    abstract class AmazonUploadRequestSettings : AmazonRequestSettings
    {
        public delegate void PercentSetter(double percent);

        /// <summary>
        /// Raised while the body is written, with the part done from 0 to 1.
        /// </summary>
        public event PercentSetter UploadedPercent;

        protected AmazonUploadRequestSettings(string theBucketName, string theBucketAddress, string theUserId, string theSecretKey, string thePathInBucket)
            : base(theUserId, theSecretKey, thePathInBucket, SettingsManager.Instance.S3_Region)
        {
            BucketName = theBucketName;
            BucketAddress = theBucketAddress;
        }

        public string BucketName { get; private set; }

        /// <summary>
        /// The bucket's address without a trailing slash, such as https://name.s3.amazonaws.com.
        /// </summary>
        public string BucketAddress { get; private set; }

        public abstract long ContentLength { get; }

        public abstract string ContentType { get; }

        public abstract string PayloadHash { get; }

        public abstract void WriteData(Stream requestStream);

        protected void OnUploadedPercent(double percent)
        {
            if (UploadedPercent != null)
            {
                UploadedPercent(percent);
            }
        }
    }
}
