namespace Garsatra.Transport.S3
{
    /// <summary>
    /// The credentials, key path and region that sign one S3 request.
    /// </summary>
    class AmazonRequestSettings
    {
        public AmazonRequestSettings(string theUserId, string theSecretKey, string thePathInBucket, string theRegion)
        {
            UserId = theUserId;
            SecretKey = theSecretKey;
            PathInBucket = thePathInBucket;
            Region = theRegion;
        }

        public string UserId { get; private set; }

        public string SecretKey { get; private set; }

        /// <summary>
        /// The object key, beginning with "/", appended to the bucket address.
        /// </summary>
        public string PathInBucket { get; private set; }

        public string Region { get; private set; }
    }
}
