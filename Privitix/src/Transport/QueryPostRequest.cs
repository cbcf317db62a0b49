/*
 * SendQuery lets the subclass prepare the query, then builds the request with StandardHttpSettings
 * and performs it. ProcessResponse parses the reply into a field, which SendQuery then returns.
 */
using System;
using System.IO;
using System.Net;

namespace Garsatra.Transport
{
    /// <summary>
    /// A POST whose body the subclass builds from the query in TrySetupQuery; the answer is the
    /// service's standard JSON reply.
    /// </summary>
    abstract class QueryPostRequest : GenericHttpRequest
    {
        /// <summary>
        /// Filled during PerformRequest; a reused instance keeps the previous answer until the next
        /// response arrives.
        /// </summary>
        private ServerStandardAnswer answer;

        public ServerStandardAnswer SendQuery(string url, params object[] parameters)
        {
            try
            {
                // Runs first, so whatever it prepares is in place when SetupRequest reads
                // ContentType and ContentLength.
                TrySetupQuery(parameters);
                SetupRequest(url, new StandardHttpSettings());
                PerformRequest();
                return answer;
            }
            catch (TransportException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new TransportException(e);
            }
        }

        protected virtual void TrySetupQuery(params object[] parameters) { }

        protected override string Method
        {
            get { return "POST"; }
        }

        protected override void ProcessResponse(WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                answer = new ServerStandardAnswer();
                answer.Init(reader.ReadToEnd());
            }
        }
    }
}
