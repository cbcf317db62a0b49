/*
 * Uploads an image, with an optional preview, as one multipart/form-data POST. Send stores the
 * metadata and buffers in fields and calls the inherited SendQuery with name/value pairs, which
 * this class turns into a JSON "query" part. ProcessRequestStream writes the query part, then the
 * preview header and bytes if present, then the attachment header and picture bytes, and finally
 * the closing delimiter. ContentLength sums exactly those pieces.
 */
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Server;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Garsatra.Transport.StandardRequests
{
    class ImageUploadRequest : QueryPostRequest
    {
        private string queryJson;
        private string boundary;
        private string title;
        private string folderid;
        private string mime;
        private string extensionWithoutDot;
        private byte[] queryData;
        private byte[] previewData;
        private byte[] imageData;
        private byte[] finalData;
        private byte[] pictureBuffer;
        private byte[] previewBuffer;

        #region UploadedPercent Event
        /// <summary>
        /// Raised with a fraction from 0 to 1 as the main picture is written. The preview write
        /// uses a no-op callback, so it never raises this event.
        /// </summary>
        public event EventHandler<UploadedPercentEventArgs> UploadedPercent;
        protected virtual void OnUploadedPercent(double percent)
        {
            if (UploadedPercent != null)
            {
                UploadedPercent(this, new UploadedPercentEventArgs(percent));
            }
        }
        #endregion

        /// <summary>
        /// All fields must be set before SendQuery, because TrySetupQuery, ContentLength and
        /// ProcessRequestStream read them. A null folderid only omits the folder_id pair, and the
        /// stored token is decrypted again on each call.
        /// </summary>
        public ServerStandardAnswer Send(string title, string folderid, string mime, string extensionWithoutDot, int width, int height, byte[] buffer, byte[] previewBuffer)
        {
            this.title = title;
            this.folderid = folderid;
            this.mime = mime;
            this.extensionWithoutDot = extensionWithoutDot;
            this.pictureBuffer = buffer;
            this.previewBuffer = previewBuffer;
            if (folderid != null)
            {
                var answer = SendQuery("https://api.capture-cloud.example/file/create",
                                        "access_token", DataProtector.Decrypt(SettingsManager.Instance.Token),
                                        "title", title,
                                        "folder_id", folderid,
                                        "height", height,
                                        "width", width
                                        );
                return answer;
            }
            else
            {
                var answer = SendQuery("https://api.capture-cloud.example/file/create",
                                        "access_token", DataProtector.Decrypt(SettingsManager.Instance.Token),
                                        "title", title,
                                        "height", height,
                                        "width", width
                                        );
                return answer;
            }

        }

        /// <summary>
        /// <para>Sets up query according to the parameters:</para>
        ///  sequential key:value pairs that are serialized into the query json.
        /// </summary>
        /// <param name="parameters">list of key/value parameters.</param>
        protected override void TrySetupQuery(params object[] parameters)
        {
            // Order matters: CreateBoundary must run before the Create*Data methods, which embed
            // the boundary in every part header. ContentType reads the same value.
            PrepareQuery(parameters);
            CreateBoundary();
            CreateQueryData();
            CreatePreviewData();
            CreateImageData();
            CreateFinalData();
        }

        private void PrepareQuery(params object[] parameters)
        {
            var dict = new Dictionary<string, object>();
            // Only whole pairs are read, so a trailing odd item is ignored, and a repeated key
            // keeps its last value. A null key is rethrown as ArgumentException. Example:
            // ("title", "a", "height", 10) serializes to {"title":"a","height":10}.
            for (int i = 0; i < parameters.Length / 2; ++i)
            {
                try
                {
                    var key = parameters[2 * i].ToString();
                    var value = parameters[2 * i + 1];
                    dict[key] = value;
                }
                catch (Exception e)
                {
                    throw new ArgumentException(string.Format("You have to provide sequental pairs: <key:string> <value:object> then a buffer. But an exception is thrown at parameters {0} and {1}: {2}", i, i + 1, e.Message), e);
                }
            }
            queryJson = JsonConvert.SerializeObject(dict);
        }

        private void CreateBoundary()
        {
            // A new boundary is made on every setup, and ContentType and all part delimiters must
            // use this same value.
            boundary = string.Format("-------{0}", Guid.NewGuid());
        }

        protected override long ContentLength
        {
            get
            {
                long resultLength = 0;
                resultLength += queryData.Length;
                // previewData is null exactly when previewBuffer is null, because
                // CreatePreviewData sets it that way. This keeps the sum in step with
                // ProcessRequestStream, which tests previewBuffer instead.
                if (this.previewData != null)
                {
                    resultLength += previewData.Length;
                    resultLength += previewBuffer.Length;
                }
                resultLength += imageData.Length;
                resultLength += pictureBuffer.Length;
                // Every piece is counted in bytes after UTF-8 encoding, so a non-ASCII title in
                // the query JSON adds more than one byte per character.
                resultLength += finalData.Length;
                return resultLength;
            }
        }

        protected override bool WritesParameters
        {
            get
            {
                return true;
            }
        }

        protected override int Timeout
        {
            get
            {
                // Sixty times the 5000 that SimplePostRequest returns.
                return 300000;
            }
        }

        protected override void FillExtraRequestInformation(ref HttpWebRequest request)
        {
            // Clears the user agent and gives each request a new, empty cookie container, so no
            // cookies carry over between uploads.
            request.UserAgent = string.Empty;
            request.CookieContainer = new CookieContainer();
        }

        protected override string ContentType
        {
            get
            {
                return string.Format("multipart/form-data; boundary={0}", boundary);
            }
        }

        private void CreateQueryData()
        {
            var outString = new StringBuilder();
            // The query part opens the body, so it has no leading CRLF. Each later part starts
            // with CRLF and then the delimiter, and that CRLF also ends the previous part's
            // content.
            outString.Append("--").Append(boundary).Append("\r\nContent-Disposition: form-data; name=\"query\"\r\n\r\n").Append(queryJson);
            queryData = Encoding.UTF8.GetBytes(outString.ToString());
        }

        private void CreatePreviewData()
        {
            if (this.previewBuffer == null)
            {
                previewData = null;
                return;
            }
            var outString = new StringBuilder();
            outString
                .Append("\r\n--").Append(boundary).Append("\r\nContent-Disposition: form-data; name=\"preview\"; filename=\"")
                .Append("preview.png")
                .Append("\"\r\nContent-Type: ").Append("image/png")
                .Append("\r\n\r\n");

            previewData = Encoding.UTF8.GetBytes(outString.ToString());
        }

        private void CreateImageData()
        {
            var outString = new StringBuilder();
            outString
                .Append("\r\n--").Append(boundary).Append("\r\nContent-Disposition: form-data; name=\"attachment\"; filename=\"")
                .Append("image.")
                .Append(extensionWithoutDot)
                .Append("\"\r\nContent-Type: ").Append(mime)
                .Append("\r\n\r\n");

            imageData = Encoding.UTF8.GetBytes(outString.ToString());
        }

        private void CreateFinalData()
        {
            var outString = new StringBuilder();
            outString.Append("\r\n--").Append(boundary).Append("\r\n");
            finalData = Encoding.UTF8.GetBytes(outString.ToString());
        }

        protected override void ProcessRequestStream(Stream requestStream)
        {
            requestStream.Write(queryData, 0, queryData.Length);
            if (this.previewBuffer != null)
            {
                requestStream.Write(previewData, 0, previewData.Length);
                WriteBufferToStream(requestStream, previewBuffer, EmptyEventFire);
                requestStream.Flush();
            }
            requestStream.Write(imageData, 0, imageData.Length);
            WriteBufferToStream(requestStream, pictureBuffer, UploadEventFire);
            requestStream.Write(finalData, 0, finalData.Length);
            requestStream.Flush();
        }

        private void EmptyEventFire(double percent)
        {
        }

        private void UploadEventFire(double percent)
        {
            OnUploadedPercent(percent);
        }

        private delegate void UploadEventFireDelegate(double percent);
        private static void WriteBufferToStream(Stream stream, byte[] buffer, UploadEventFireDelegate eventFire)
        {
            int needWriteLen = buffer.Length;
            int writtenLen = 0;
            int currentWriteLen;
            double maxLen = buffer.Length;
            while (needWriteLen > 0)
            {
                // Example: 250,000 bytes go out as 100,000, 100,000 and 50,000, reporting 0.4, 0.8
                // and 1.0. An empty buffer writes nothing and reports nothing.
                currentWriteLen = needWriteLen > 100000 ? 100000 : needWriteLen;
                stream.Write(buffer, writtenLen, currentWriteLen);
                needWriteLen -= currentWriteLen;
                writtenLen += currentWriteLen;
                if (maxLen != 0)
                    eventFire(writtenLen / maxLen);
            }
        }
    }
}
