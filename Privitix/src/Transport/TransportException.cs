/*
 * Exception type for transport failures, with the standard constructor set plus one that wraps any
 * exception.
 */
using System;
using System.Runtime.Serialization;

namespace Garsatra.Transport
{
    [Serializable()]
    public class TransportException : Exception
    {
        public TransportException() { }

        public TransportException(string message)
            : base(message) { }

        public TransportException(string message, Exception inner)
            : base(message, inner) { }

        protected TransportException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Copies the inner exception's full type name and message into this message, so logs show
        /// the cause without unwrapping. A null inner throws NullReferenceException here.
        /// </summary>
        public TransportException(Exception inner)
            : base(string.Format("Transport. Received exception. Type: {0}, Message: {1}", inner.GetType().ToString(), inner.Message), inner)
        {
        }
    }
}
