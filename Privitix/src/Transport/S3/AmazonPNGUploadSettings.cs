/*
 * Describes an upload whose body is an in-memory byte buffer. The constructor stores the buffer
 * and extension and hashes the buffer right away. The overridden members then give the base
 * settings class the buffer length, a MIME type looked up from the extension, and the precomputed
 * hash. WriteData copies the buffer into the request stream in chunks and reports progress after
 * each chunk.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Garsatra.Transport.S3
{
    class AmazonPNGUploadSettings : AmazonUploadRequestSettings
    {
        byte[] imageFileBuffer;
        string ext;
        string hash;

        public AmazonPNGUploadSettings(byte[] buffer, String extension, string theBucketName, string theBucketAddress, string theUserId, string theSecretKey, string thePathInBucket = @"/")
            : base(theBucketName, theBucketAddress, theUserId, theSecretKey, thePathInBucket)
        {
            imageFileBuffer = buffer;
            ext = extension;
            // Because hashing happens here, the buffer must be non-null at construction. The array
            // is kept by reference, so changes made to it later are not reflected in PayloadHash.
            ComputeHash();
        }

        public override long ContentLength
        {
            get
            {
                long len = 0;
                try
                {
                    // A null buffer throws here; the failure is logged and the length is reported
                    // as 0.
                    len = imageFileBuffer.Length;
                }
                catch (Exception e)
                {
                    Logs.Logger.Instance.WriteExceptionToLog("AmazonFileUploadSettings.ContentLength", e);
                    len = 0;
                }
                return len;
            }
        }

        public override string ContentType
        {
            get 
            {
                try
                {
                    return Mimes.GetMimeType(this.ext);
                }
                catch
                {
                    // Any failure of the lookup falls back to the generic binary type.
                    return "application/octet-stream";
                }
            }
        }

        #region UploadedPercent Event
        public override void WriteData(Stream requestStream)
        {
            // Example: a 2,500,000-byte buffer is written as 1,000,000 + 1,000,000 + 500,000
            // bytes, reporting 0.4, 0.8 and 1.0 as fractions. An empty buffer writes nothing and
            // reports nothing.
            const int PACKET_LIMIT = 1000000;
            int needWriteLen = imageFileBuffer.Length;
            double maxLen = imageFileBuffer.Length;
            int currentWriteLen;
            int writtenLen = 0;
            while (needWriteLen > 0)
            {
                currentWriteLen = needWriteLen > PACKET_LIMIT ? PACKET_LIMIT : needWriteLen;
                requestStream.Write(imageFileBuffer, writtenLen, currentWriteLen);
                writtenLen += currentWriteLen;
                needWriteLen -= currentWriteLen;
                if (maxLen != 0.0)
                {
                    OnUploadedPercent(writtenLen / maxLen);
                }
            }
        }
        private void ComputeHash()
        {
            var sha256 = SHA256.Create();
            var data = sha256.ComputeHash(imageFileBuffer);
            // BitConverter gives upper-case pairs such as "AB-0F". Removing the dashes and
            // lowering the case yields a 64-character hex string such as "ab0f...".
            hash = BitConverter.ToString(data).Replace("-", string.Empty).ToLowerInvariant();
        }

        public override string PayloadHash
        {
            get
            {
                return hash;
            }
        }
        #endregion
    }
}
