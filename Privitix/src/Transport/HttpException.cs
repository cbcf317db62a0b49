using System;
using System.Net;

namespace Garsatra.Transport
{
    /// <summary>
    /// The server answered with an error status.
    /// </summary>
    [Serializable()]
    public class HttpException : TransportException
    {
        public HttpException(string message)
            : base(message) { }

        public HttpException(HttpStatusCode status, string answer, Exception inner)
            : base(string.Format("Status code = {0}. Server answer = {1}", status, answer), inner)
        {
            StatusCode = status;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }

    /// <summary>
    /// The proxy refused the request (407).
    /// </summary>
    [Serializable()]
    public class ProxyException : TransportException
    {
        public ProxyException(string message, Exception inner)
            : base(message, inner) { }
    }
}
