/*
 * Uploads one file to S3 with a signed PUT that always requests a public-read ACL. UploadFile
 * stores the upload settings first, because FillExtraRequestInformation and ProcessRequestStream
 * read them during setup and send. The base class does the signing and the retries. Progress
 * reported by the settings while the body is written is forwarded through the Percent event.
 */
using System;
using System.Net;

namespace Garsatra.Transport.S3 {
    internal class S3UploadRequest : GenericAmazonRequest
    {
        /// <summary>
        /// Joined without a separator: a BucketAddress of A/ and a PathInBucket of b/c give A/b/c.
        /// </summary>
        private const string Address = "{0}{1}";

        private AmazonUploadRequestSettings uploadSettings;

        private IHttpSettings donotuse_HttpSettings;

        /// <summary>
        /// Defaults lazily to StandardHttpSettings on first read. The setter accepts one non-null
        /// value, and only while nothing is stored yet, so it must run before the first read or
        /// before UploadFile.
        /// </summary>
        internal IHttpSettings HttpSettings
        {
            get 
            {
                if (donotuse_HttpSettings == null)
                {
                    donotuse_HttpSettings = new StandardHttpSettings(); 
                }
                return donotuse_HttpSettings;
            }
            set 
            {
                if (value == null) throw new ArgumentNullException();
                if (donotuse_HttpSettings != null) throw new InvalidOperationException();
                donotuse_HttpSettings = value;
            }
        }
        public event AmazonUploadRequestSettings.PercentSetter Percent;        
        protected void OnPercent(double value) 
        {
            if (Percent != null)
            {
                Percent(value);
            }
        }

    public void UploadFile(AmazonUploadRequestSettings theUploadSettings)
    {
        try 
        {
            uploadSettings = theUploadSettings;
            // The upload settings also serve as the signing settings. The true argument adds the
            // x-amz-acl public-read header.
            SetupRequest(string.Format(Address, theUploadSettings.BucketAddress, theUploadSettings.PathInBucket), theUploadSettings, true, theUploadSettings.PayloadHash, HttpSettings);
            PerformRequest();
        }
        catch (TransportException)
        {
            // A TransportException passes through as it is, and anything else is wrapped with its
            // message.
            throw;
        }
        catch (Exception ex)
        {
            throw new TransportException(string.Format("Can't upload file to bucket due to {0}", ex.Message), ex);
        }
    }

    protected override int Timeout
    {
        // 60 seconds, applied to the HttpWebRequest during base setup.
        get { return 60000; }
    }

    protected override string Method
    {
        get { return "PUT"; }
        
    }

    protected override bool DoesWriteRequest
    {
        get { return true; }
    }

    protected override void FillExtraRequestInformation(ref HttpWebRequest request)
    {
        // Runs during setup, after signing, so uploadSettings must already be assigned.
        request.ContentLength = uploadSettings.ContentLength;
        request.ContentType = uploadSettings.ContentType;
    }
    protected override void ProcessRequestStream(System.IO.Stream requestStream)
    {
        // Subscribed only while WriteData runs and removed in finally, so a retried send does not
        // forward progress twice.
        uploadSettings.UploadedPercent += uploadSettings_UploadedPercent;
            try
            {
                uploadSettings.WriteData(requestStream);
            }
            finally
            {
                uploadSettings.UploadedPercent -= uploadSettings_UploadedPercent;
            }
    }

    void uploadSettings_UploadedPercent(double percent) 
    {
        OnPercent(percent);
    }

    protected override void ProcessResponse(System.Net.WebResponse response)
    {
        string responseText = string.Empty;
        // Reading the body is best effort. Failures are swallowed, leaving the text empty for the
        // messages below.
        try
        {
            using (var responseStream = response.GetResponseStream())
            using (var reader = new System.IO.StreamReader(responseStream))
                responseText = reader.ReadToEnd();
        }
        catch { }
        
        var http = response as HttpWebResponse;
        if (http == null)
            throw new TransportException(string.Format("Cant upload file due to {0}", responseText));
        // Any status other than 200 OK throws an HttpException that includes the body text.
        if (http.StatusCode != HttpStatusCode.OK)
            throw new HttpException(string.Format("Status code = {0}. Server answer = {1}", http.StatusCode, responseText));
    }


}
}
