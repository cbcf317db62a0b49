using System.IO;

namespace Garsatra.Transport.S3
{
    /// <summary>
    /// S3 upload settings for a file on disk: its content is read once and sent as the in-memory
    /// upload does, typed by the file's extension.
    /// </summary>
    class AmazonFileUploadSettings : AmazonPNGUploadSettings
    {
        public AmazonFileUploadSettings(string filePath, string theBucketName, string theBucketAddress, string theUserId, string theSecretKey, string thePathInBucket)
            : base(File.ReadAllBytes(filePath), Path.GetExtension(filePath).TrimStart('.'), theBucketName, theBucketAddress, theUserId, theSecretKey, thePathInBucket)
        {
        }
    }
}
