/*
 * Subclasses supply the method, timeout, content type and length, and write the body and read the
 * reply through the abstract members. A caller must run SetupRequest before PerformRequest,
 * because the two share the httpRequest field. Both methods turn any failure into a
 * TransportException or one of its subclasses.
 */
using System;
using System.IO;
using System.Net;

namespace Garsatra.Transport
{
    /// <summary>
    /// One HTTP request to the account service: SetupRequest builds it with the subclass's method,
    /// type, length and timeout and applies the proxy settings; PerformRequest writes the body and
    /// hands the response to the subclass. An error status becomes HttpException (407:
    /// ProxyException), anything else TransportException.
    /// </summary>
    abstract class GenericHttpRequest
    {
        /// <summary>
        /// Built by SetupRequest and used by PerformRequest, so one instance carries one request at
        /// a time; calling PerformRequest first fails on a null field and surfaces as a
        /// TransportException.
        /// </summary>
        private HttpWebRequest httpRequest;

        protected abstract int Timeout { get; }
        protected abstract string ContentType { get; }
        protected abstract long ContentLength { get; }
        protected abstract string Method { get; }
        /// <summary>
        /// When false, no content type or length is set and ProcessRequestStream is never called.
        /// </summary>
        protected abstract bool WritesParameters { get; }

        protected abstract void ProcessRequestStream(Stream requestStream);
        protected abstract void ProcessResponse(WebResponse response);

        /// <summary>
        /// Runs after the method, timeouts and content headers are set, so an override can change
        /// them; the proxy settings are applied after it.
        /// </summary>
        protected virtual void FillExtraRequestInformation(ref HttpWebRequest request) { }

        protected void SetupRequest(string address, IHttpSettings requestSettings)
        {
            try
            {
                // Rewritten before the request is created, so the proxy settings below see the
                // address that is actually used.
                address = ServiceAddress(address);
                httpRequest = (HttpWebRequest)WebRequest.Create(address);
                httpRequest.Method = Method;
                httpRequest.Timeout = Timeout;
                // The same limit, in milliseconds, covers both waiting for the response and each
                // read or write on the streams.
                httpRequest.ReadWriteTimeout = Timeout;
                if (ApplicationManager.instance.useHttp10)
                    httpRequest.ProtocolVersion = HttpVersion.Version10;
                if (WritesParameters)
                {
                    httpRequest.ContentType = ContentType;
                    httpRequest.ContentLength = ContentLength;
                }
                FillExtraRequestInformation(ref httpRequest);
                requestSettings.ApplySettings(address, ref httpRequest);
            }
            catch (Exception ex)
            {
                // A malformed address or a failing subclass hook ends here as well.
                throw new TransportException(ex);
            }
        }

        /// <summary>
        /// With Properties.Settings.ServiceAddress set, the request goes there, keeping its path
        /// and query.
        /// </summary>
        private static string ServiceAddress(string address)
        {
            string service = Properties.Settings.Default.ServiceAddress;
            if (string.IsNullOrEmpty(service))
                return address;
            return new Uri(new Uri(service), new Uri(address).PathAndQuery).ToString();
        }

        protected void PerformRequest()
        {
            try
            {
                if (WritesParameters)
                {
                    // The body is written and its stream closed before GetResponse is called.
                    using (Stream requestStream = httpRequest.GetRequestStream())
                        ProcessRequestStream(requestStream);
                }
                using (WebResponse response = httpRequest.GetResponse())
                    ProcessResponse(response);
            }
            catch (WebException ex)
            {
                // A failure with no response, such as a timeout or a refused connection, has no
                // status to report.
                var http = ex.Response as HttpWebResponse;
                if (http == null)
                    throw new TransportException(ex);
                using (http)
                {
                    // Read before the response is disposed, so the exception text carries the
                    // server's reply.
                    string answer = ReadAnswer(http);
                    if (http.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                        throw new ProxyException(string.Format("Received 407. Server answer: {0}", answer), ex);
                    // Example: a 404 with the body "Not found" gives "Status code = NotFound.
                    // Server answer = Not found".
                    throw new HttpException(http.StatusCode, answer, ex);
                }
            }
            catch (TransportException)
            {
                // Catches TransportExceptions thrown by the subclass hooks, so the clause below
                // does not wrap them a second time.
                throw;
            }
            catch (Exception ex)
            {
                throw new TransportException(ex);
            }
        }

        private static string ReadAnswer(WebResponse response)
        {
            try
            {
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch
            {
                // A reply body that can't be read gives an empty answer, and the status is still
                // reported.
                return string.Empty;
            }
        }
    }
}
