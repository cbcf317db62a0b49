/*
 * Base class for S3 HTTP requests signed with AWS Signature Version 4. A subclass calls
 * SetupRequest, which builds the HttpWebRequest, adds the x-amz headers and computes the
 * Authorization header from them. It then calls PerformRequest, which writes the body through
 * ProcessRequestStream and hands the response to ProcessResponse. On 301, 307 and 400 answers,
 * PerformRequest updates the stored settings when the error body names a new endpoint or region,
 * then rebuilds and resends the request, at most twice per instance. All fields hold per-request
 * state that those retries reuse.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Security;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;
using Garsatra.AppSettings;

namespace Garsatra.Transport.S3 {
    abstract class GenericAmazonRequest
    {
        private HttpWebRequest httpRequest;
        private AmazonRequestSettings amazonSettings;
        private IHttpSettings httpSettings;
        /// <summary>
        /// Captured once per SetupRequest call. The x-amz-date header, the credential scope and the
        /// signing key all format this same instant, so they always agree.
        /// </summary>
        private DateTime requestDateTime;
        private bool addPublicRead;
        private string payloadHash;

        /// <summary>
        /// Retry budget shared by redirects and region fixes. FixRequest post-decrements it: the
        /// values 2 and 1 allow a retry and 0 throws, giving at most two retries over the object's
        /// lifetime.
        /// </summary>
        private int numOfFixes = 2;

        protected abstract string Method { get; }
        protected abstract int Timeout { get; }
        protected abstract bool DoesWriteRequest { get; }

        protected abstract void ProcessRequestStream(System.IO.Stream requestStream);
        protected abstract void ProcessResponse(System.Net.WebResponse response);

        /// <summary>
        /// Must run before PerformRequest. Each call replaces the stored state and creates a fresh
        /// request, so a retry is signed again with a new timestamp. Any failure is wrapped in
        /// TransportException.
        /// </summary>
        protected void SetupRequest(string address, AmazonRequestSettings theAmazonSettings, bool theAddPublicRead, string thePayloadHash, IHttpSettings requestSettings)
        {
            try {
            addPublicRead = theAddPublicRead;
            payloadHash = thePayloadHash;
            requestDateTime = DateTime.UtcNow;
            amazonSettings = theAmazonSettings;
            httpSettings = requestSettings;
            httpRequest = (HttpWebRequest)WebRequest.Create(address);
            InternalSetupRequest(addPublicRead, payloadHash);
            // Runs after the Authorization header has been computed, so whatever it changes on the
            // request is not covered by the signature.
            requestSettings.ApplySettings(address, ref httpRequest);
            }
            catch(Exception ex)
            {
                throw new TransportException(ex);
            }
        }

        /// <summary>
        /// Configures the request for the amazon authorization
        /// </summary>
        private void InternalSetupRequest(bool addPublicRead, string payloadHash)
        {
            httpRequest.Method = this.Method;
            httpRequest.Timeout = this.Timeout;
            // The x-amz headers must be on the request before the Authorization header is built,
            // because GetCanonicalHeaders reads them back from httpRequest.Headers.
            httpRequest.Headers.Add("x-amz-date", this.GetTimestampIso());
            if (addPublicRead)
            {
                httpRequest.Headers.Add("x-amz-acl", "public-read");
            }
            // The caller supplies the payload hash. It is used verbatim both here and as the last
            // line of the canonical request.
            httpRequest.Headers.Add("x-amz-content-sha256", payloadHash);
            var autorizationHeader = this.FormatAutorizationHeader(addPublicRead, payloadHash);
            httpRequest.Headers.Add(HttpRequestHeader.Authorization, autorizationHeader);
            // Runs after signing, so GetCanonicalHeaders only included a content-type if one had
            // been set before this point.
            this.FillExtraRequestInformation(ref httpRequest);
        }

        protected virtual void FillExtraRequestInformation(ref HttpWebRequest request) { }

        /// <summary>
        /// Exceptions thrown inside the WebException handler are not caught by the sibling catch
        /// (Exception) below. ProxyException, HttpException and TransportException raised there
        /// therefore reach the caller unchanged. Only other failures of TryPerformRequest get
        /// wrapped.
        /// </summary>
        protected void PerformRequest() {
            try
            {
                TryPerformRequest();
            }
            catch(WebException ex)
            {
                // Disposing the error response releases it whichever branch is taken.
                using(var responce = ex.Response)
                {
                    if (responce == null)
                    {
                        throw new TransportException(ex);
                    }

                    var http = responce as HttpWebResponse;
                    string htmlAnswer;
                    try
                    {
                        htmlAnswer = ReadResponseStream(http);
                    }
                    catch (TransportException)
                    {
                        // An unreadable body becomes empty, so the regex matches below simply
                        // fail.
                        htmlAnswer = string.Empty;
                    }
                    
                    if (http != null)
                    {
                        if (http.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                        {
                            throw new ProxyException(string.Format("Received 407. Server answer: {0}", htmlAnswer), ex);
                        }
                        else if (http.StatusCode == HttpStatusCode.MovedPermanently)
                        {
                            Logs.Logger.Instance.WriteMessageToLog("GenericAmazonRequest.PerformRequest[MovedPermanently]", "Permanent redirect");
                            try
                            {
                                Regex epregex = new Regex(@"<Endpoint>(?<ep>.*)</Endpoint>");
                                Match m = epregex.Match(htmlAnswer);
                                if (m.Success)
                                {
                                    string newEndpoint = m.Groups["ep"].Value.ToString();
                                    SettingsManager.Instance.S3_BucketAddress = "https://" + newEndpoint;
                                    SettingsManager.Instance.Save();
                                }
                            }
                            catch(Exception ex1) 
                            {
                                Logs.Logger.Instance.WriteExceptionToLog("GenericAmzonRequest.PerformRequest[ParsePermanentRedicrect]", ex1);
                            }
                            string redirect;
                            // Prefers the Location header. Without it, the retry goes to the URI
                            // that answered.
                            if (Array.IndexOf(http.Headers.AllKeys, "Location") >= 0)
                            {
                                redirect = http.Headers["Location"];
                            }
                            else
                            {
                                redirect = http.ResponseUri.ToString();
                            }
                            FixRequest(redirect);
                        }
                        else if (http.StatusCode == HttpStatusCode.TemporaryRedirect)
                        {
                            try
                            {
                                // A missing Location gives null, which makes the retry's setup
                                // fail. Any exception from the retry, including an exhausted
                                // budget, is logged and rethrown as HttpException carrying the
                                // original status.
                                string newLocation = http.Headers[HttpResponseHeader.Location];
                                Logs.Logger.Instance.WriteMessageToLog("GenericAmazonRequest.PerformRequest[TemporaryRedirect]", "TemporaryRedirect");
                                FixRequest(newLocation);
                            }
                            catch (Exception ex1)
                            {
                                Logs.Logger.Instance.WriteExceptionToLog("GenericAmazonRequest.PerformRequest[TemporaryRedirect]", ex1);
                                throw new HttpException(http.StatusCode, htmlAnswer, ex);
                            }
                        }
                        else if(http.StatusCode == HttpStatusCode.BadRequest)
                        {
                            //assume invalid region
                            try
                            {
                                // Any 400 is handled as a region mismatch. If the body names a
                                // region, it is saved and amazonSettings is rebuilt, so the
                                // retry's credential scope and signing key use it. Without a
                                // match, the retry reuses the old region.
                                Regex regionRgx = new Regex(@"<Region>(?<ep>.*)</Region>");
                                Match m = regionRgx.Match(htmlAnswer);
                                if (m.Success)
                                {
                                    string newRegion = m.Groups["ep"].Value.ToString();
                                    SettingsManager.Instance.S3_Region = newRegion;
                                    SettingsManager.Instance.Save();
                                    amazonSettings = new AmazonRequestSettings(amazonSettings.UserId, amazonSettings.SecretKey, amazonSettings.PathInBucket, newRegion);
                                }
                            }
                            catch(Exception ex1) 
                            {
                                Logs.Logger.Instance.WriteExceptionToLog("GenericAmzonRequest.PerformRequest[400]", ex1);
                            }
                            string redirect = http.ResponseUri.ToString();
                            FixRequest(redirect);
                        }
                        else
                        {
                            // Every other HTTP status surfaces as HttpException carrying the body
                            // text.
                            throw new HttpException(http.StatusCode, htmlAnswer, ex);
                        }
                    }
                    else
                    {
                        // Reached when the error response is not an HTTP response.
                        throw new TransportException(string.Format("Failed to perform request. (Exception type: {0}, message: {1}, server answer: {2})", ex.GetType(), ex.Message, htmlAnswer), ex);
                    }
                }
            }
            catch(Exception ex)
            {
                throw new TransportException(ex);
            }
        }

        /// <summary>
        /// Reruns setup and send recursively against the new address with the stored settings,
        /// payload hash and ACL flag. Trace: the first call sees 2, the second sees 1, and the
        /// third sees 0 and throws. The message mentions permanent redirects whatever the cause.
        /// </summary>
        private void FixRequest(string address)
        {
            if (numOfFixes-- > 0)
            {
                SetupRequest(address, amazonSettings, addPublicRead, payloadHash, httpSettings);
                PerformRequest();
            }
            else
            {
                throw new TransportException("Too many permanent redirects");
            }
        }

        /// <summary>
        /// Reads the whole body as text using StreamReader's default UTF-8 decoding. Any failure is
        /// rethrown as TransportException.
        /// </summary>
        private static string ReadResponseStream(WebResponse response)
        {
            string result = string.Empty;
            try
            {
                using (var responceStream = response.GetResponseStream())
                {
                    using (var reader = new StreamReader(responceStream))
                    {
                        result = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new TransportException(string.Format("Failed to read response stream: {0}", ex.Message), ex);
            }
            return result;
        }

        private void TryPerformRequest()
        {
                // The body is written and its stream closed before GetResponse sends the request.
                // Subclasses that report no body skip this step.
                if (this.DoesWriteRequest)
                {
                    using (var requestStream = httpRequest.GetRequestStream())
                    {
                        this.ProcessRequestStream(requestStream);
                    }
                }

                using (var response = httpRequest.GetResponse())
                {
                    this.ProcessResponse(response);
                }  
        }

        private string FormatAutorizationHeader(bool addPublicRead, string payloadHash)
        {
            /*
             * Authorization: AWS4-HMAC-SHA256 
             * Credential=AKIDEXAMPLE/20110909/us-east-1/s3/aws4_request, 
             * SignedHeaders=date;host;x-amz-content-sha256;x-amz-acl;x-amz-date, 
             * Signature=b3925e48580128a412b2a7748d77b2b0d51ed21874b3ffafaebbe2d8db914066
             * */

            string region = amazonSettings.Region;
            // The pieces are joined with commas and no spaces, in the order Credential,
            // SignedHeaders, Signature.
            string credentialLine = this.FormatCreadential(region);
            string signedHeaders, signature;
            this.GetAuthorizationSignature(region, addPublicRead, payloadHash, out signedHeaders, out signature);

            return string.Format("AWS4-HMAC-SHA256 Credential={0},SignedHeaders={1},Signature={2}", credentialLine, signedHeaders, signature);
        }

        private string FormatCreadential(string region)
        {
            string accessKey = amazonSettings.UserId;
            // The invariant culture keeps the yyyyMMdd digits independent of the user's locale and
            // calendar.
            string shortDate = string.Format(CultureInfo.InvariantCulture, "{0:yyyyMMdd}", requestDateTime);
            return string.Format("{0}/{1}/{2}/s3/aws4_request", accessKey, shortDate, region);
        }

        private void GetAuthorizationSignature(string region, bool addPublicRead, string hashedPayload, out string signedHeaders, out string signature)
        {
            /*
                 * step 1: canonical request
                 * step 2: string to sign
                 * step 3: sign string
                 * */
            string canonicalRequest = this.GetCanonicalRequest(hashedPayload, addPublicRead, out signedHeaders);
            // Formats the same instant as the x-amz-date header, since both read requestDateTime.
            string requestDate = GetTimestampIso();
            string scope = GetScope(region);
            string stringToSign = GetStringToSign(requestDate, scope, canonicalRequest);
            byte[] signingKey = GetSigningKey(region);
            // The signature is an HMAC of the string to sign under the derived key, written as 64
            // lowercase hex characters.
            signature = MakeSignature(signingKey, stringToSign);
        }

        private string GetCanonicalRequest(string hashedPayload, bool addPublicRead, out string signedHeaders)
        {
            /* CanonicalRequest =
             *      HTTPRequestMethod + '\n' +
             *      CanonicalURI + '\n' +
             *      CanonicalQueryString + '\n' +
             *      CanonicalHeaders + '\n' +
             *      SignedHeaders + '\n' +
             *      HexEncode(Hash(RequestPayload))
             */
            string canonicalUri = this.GetCanonicalUri();
            // The query string is always signed as empty.
            string canonicalQuery = this.GetCanonicalQueryString();
            string canonicalHeaders = this.GetCanonicalHeaders(out signedHeaders);

            var buffer = new StringBuilder();
            buffer
                .Append(this.Method).Append('\n')
                .Append(canonicalUri).Append('\n')
                .Append(canonicalQuery).Append('\n')
                .Append(canonicalHeaders).Append('\n')
                .Append(signedHeaders).Append('\n')
                .Append(hashedPayload);
            return buffer.ToString();
        }

        private string GetCanonicalUri()
        {
            // Uri.AbsolutePath gives the escaped path without host or query.
            return httpRequest.Address.AbsolutePath;
        }

        private string GetCanonicalQueryString()
        {
            return string.Empty;
        }

        private string GetCanonicalHeaders(out string signedHeaders)
        {
            /*
             * CanonicalHeaders =
                    CanonicalHeadersEntry0 + CanonicalHeadersEntry1 + ... + CanonicalHeadersEntryN
                    CanonicalHeadersEntry = Lowercase(HeaderName) + ':' + Trimall(HeaderValue) + '\n'
             * */
            var headers = new SortedDictionary<string, string>();
            // host is always signed. content-type is signed only if it is set by now. Headers
            // whose names start with x-amz are added under their existing names. Duplicate keys
            // would make Add throw.
            headers.Add("host", httpRequest.Host);
            if (httpRequest.ContentType != null) { headers.Add("content-type", httpRequest.ContentType); }

            foreach (var key in httpRequest.Headers.AllKeys)
            {
                // StartsWith is case-sensitive, so only names beginning with lowercase x-amz are
                // signed.
                if (key.StartsWith("x-amz"))
                {
                    headers.Add(key, httpRequest.Headers[key]);
                }
            }

            var result = new StringBuilder();
            foreach (var hp in headers)
            {
                // Values are trimmed at both ends only, and inner spaces are kept.
                result.Append(hp.Key.ToLowerInvariant()).Append(':').Append(hp.Value.Trim()).Append('\n');
            }

            // The sorted keys give, for a public-read upload:
            // host;x-amz-acl;x-amz-content-sha256;x-amz-date.
            signedHeaders = string.Join(";", headers.Keys);
            return result.ToString();
        }

        private string GetTimestampIso()
        {
            // Produces yyyyMMddTHHmmssZ. The trailing Z is a literal, which matches only because
            // requestDateTime comes from UtcNow.
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyyMMdd}T{1:HHmmss}Z", requestDateTime, requestDateTime);
        }

        private string GetScope(string region)
        {
            // Yields yyyyMMdd/region/s3/aws4_request, the credential line without the access key.
            return string.Format("{0}/{1}/s3/aws4_request", string.Format(CultureInfo.InvariantCulture, "{0:yyyyMMdd}", requestDateTime), region);
        }

        private string GetStringToSign(string timeIso, string scope, string canonicalRequest)
        {
            /*       StringToSign =
                          Algorithm + '\n' +
                          RequestDate + '\n' +
                          CredentialScope + '\n' +
                          HexEncode(Hash(CanonicalRequest))
            */
            string hashedCanonicalRequest = this.Sha256(canonicalRequest);
            var result = new StringBuilder();
            result.Append("AWS4-HMAC-SHA256\n").Append(timeIso).Append("\n").Append(scope).Append("\n").Append(hashedCanonicalRequest);
            return result.ToString();
        }

        private byte[] GetSigningKey(string region)
        {
            // Chains HMAC-SHA256: the secret prefixed with AWS4 keys the date, that result keys
            // the region, then s3, then aws4_request. The final 32 bytes are the signing key.
            byte[] key = HmacSha256Generic(Encoding.UTF8.GetBytes("AWS4" + amazonSettings.SecretKey), string.Format(CultureInfo.InvariantCulture, "{0:yyyyMMdd}", requestDateTime));
            byte[] newKey = HmacSha256Generic(key, region);
            byte[] newKey2 = HmacSha256Generic(newKey, "s3");
            return HmacSha256Generic(newKey2, "aws4_request");
        }

        private string MakeSignature(byte[] key, string stringToSign)
        {
            return HmacSha256String(key, stringToSign);
        }

        #region Crypt functions

        private string Sha256(string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line);
            // Hex encoding: BitConverter gives, for example, AB-01. The dashes are removed and the
            // text lowercased to ab01.
            return BitConverter.ToString(SHA256.Create().ComputeHash(bytes)).Replace("-", String.Empty).ToLowerInvariant();
        }

        private byte[] HmacSha256Generic(byte[] key, string stringToSign)
        {
            // A new HMACSHA256 is created per call, keyed by the previous step's bytes.
            var hasher = new System.Security.Cryptography.HMACSHA256(key);
            var bytes = System.Text.Encoding.UTF8.GetBytes(stringToSign);
            return hasher.ComputeHash(bytes);
        }

        private string HmacSha256String(byte[] key, string stringToSign)
        {
            return BitConverter.ToString(HmacSha256Generic(key, stringToSign)).Replace("-", String.Empty).ToLowerInvariant();
        }

        #endregion                      
    }

}
