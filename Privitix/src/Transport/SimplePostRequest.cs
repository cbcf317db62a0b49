/*
 * Sends a form-encoded POST and returns the response body as a string. SendQuery builds the body
 * from alternating name/value arguments, passes the address and proxy settings to the base setup,
 * runs the request, and returns the text that ProcessResponse stored. The overridden settings and
 * the Process methods supply the request details and the body bytes.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Garsatra.Transport
{
    class SimplePostRequest : GenericHttpRequest
    {
        private byte[] request;
        private string answer;
        
        #region Construction
        public SimplePostRequest()
            : base()
        {
        }

        private IHttpSettings donotuse_HttpSettings = null;
        /// <summary>
        /// Created lazily as StandardHttpSettings on first read. The setter takes a non-null value
        /// only once and only before any read, since a read fills the field and any later
        /// assignment throws.
        /// </summary>
        internal IHttpSettings HttpSettings
        {
            get
            {
                if (donotuse_HttpSettings == null)
                    donotuse_HttpSettings = new StandardHttpSettings();
                return donotuse_HttpSettings;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                if (donotuse_HttpSettings != null)
                    throw new InvalidOperationException();
                donotuse_HttpSettings = value;
            }
        }
        #endregion

        #region Sending
        public string SendQuery(string address, params object[] parameters)
        {
            try
            {
                TrySetupQuery(parameters);
                SetupRequest(address, HttpSettings);
                PerformRequest();
                return answer;
            }
            catch(TransportException)
            {
                // Transport errors pass through unchanged. Anything else, including the
                // ArgumentException for an odd argument count, is wrapped so callers only need to
                // catch TransportException.
                throw;
            }
            catch(Exception e)
            {
                throw new TransportException(e);
            }
        }

        protected void TrySetupQuery(params object[] parameters)
        {
            var outString = new StringBuilder();
            // Example: ("a", 1, "b", "x y") becomes "a=1&b=x%20y". Only values are URL-encoded;
            // names are written as given, and a null name or value throws.
            if(parameters.Length % 2 != 0)
                throw new ArgumentException("parameters number should be even");
            // a=1&b=2&c=3;
            var skipAmp = true; // skip & for the first case
            for(var i = 0; i < parameters.Length; i += 2)
            {
                if(skipAmp)
                    skipAmp = false;
                else
                    outString.Append("&");
                outString.Append(parameters[i].ToString()).Append("=").Append(UrlCoder.Encode(parameters[i + 1].ToString()));
            }
            // ContentLength reports this array's length, so the body has to be built before the
            // request is set up.
            request = Encoding.UTF8.GetBytes(outString.ToString());
        }
        #endregion

        #region Settings
        protected override int Timeout
        {
            get
            {
                return 5000;
            }
        }

        protected override string ContentType
        {
            get
            {
                return "application/x-www-form-urlencoded";
            }
        }

        protected override long ContentLength
        {
            get
            {
                return request.Length;
            }
        }

        protected override string Method
        {
            get { return "POST"; }
        }

        protected override bool WritesParameters
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Process Request/Response
        protected override void ProcessRequestStream(Stream requestStream)
        {
            requestStream.Write(request, 0, request.Length);
        }

        protected override void ProcessResponse(WebResponse response)
        {
            using (Stream streamResponse = response.GetResponseStream())
            using (var sr = new StreamReader(streamResponse))
            {
                // StreamReader decodes as UTF-8 by default and honours a byte order mark if one is
                // present.
                answer = sr.ReadToEnd();
            }
        }
        #endregion
    }
}
