using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using com.garsatra.notificationcontrol.connectorserver.protobuf;
using Garsatra.Streaming.Translation;
using ProtoBuf;
using TransportMessage = Garsatra.Streaming.Translation.Message;

namespace Garsatra.Notifications.Net
{
    /// <summary>
    /// Frames the push connection's messages: each is a Streaming.Translation.Message preceded by
    /// its length in four big-endian bytes, its kind in message_type (the MessageTypes name in
    /// lower case with underscores, e.g. "notification") and T serialised in message_body.
    /// </summary>
    public static class TransportWrapper<T>
    {
        private const string PingType = "ping";

        /// <summary>
        /// The kind each message class travels as, so Receive can tell its answer from other
        /// messages.
        /// </summary>
        private static readonly Dictionary<Type, MessageTypes> kinds = new Dictionary<Type, MessageTypes>
        {
            { typeof(NotificationSubscribeMessage), MessageTypes.NotificationSubscribe },
            { typeof(NotificationSubsriptionStatusMessage), MessageTypes.NotificationSubscriptionStatus },
            { typeof(NotificationMessage), MessageTypes.Notification }
        };

        public static void Send(MessageTypes type, T body, Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                Serializer.Serialize(ms, body);
                Write(new TransportMessage { message_type = WireName(type), message_body = ms.ToArray() }, stream);
            }
        }

        /// <summary>
        /// Reads one message. Returns null (default) when it is of another kind than T or has no
        /// body, so the caller can read again.
        /// </summary>
        public static T Receive(Stream stream)
        {
            var message = Serializer.DeserializeWithLengthPrefix<TransportMessage>(stream, PrefixStyle.Fixed32BigEndian);
            MessageTypes kind;
            if (message == null || message.message_body == null || !kinds.TryGetValue(typeof(T), out kind) || message.message_type != WireName(kind))
                return default(T);
            using (var ms = new MemoryStream(message.message_body))
                return Serializer.Deserialize<T>(ms);
        }

        /// <summary>
        /// A bodiless "ping" message that keeps the connection alive.
        /// </summary>
        public static void SendPing(Stream stream)
        {
            Write(new TransportMessage { message_type = PingType }, stream);
        }

        private static void Write(TransportMessage message, Stream stream)
        {
            Serializer.SerializeWithLengthPrefix(stream, message, PrefixStyle.Fixed32BigEndian);
            stream.Flush();
        }

        private static string WireName(MessageTypes type)
        {
            return Regex.Replace(type.ToString(), "(?<=[a-z])(?=[A-Z])", "_").ToLowerInvariant();
        }
    }
}
