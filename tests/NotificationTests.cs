/*
 * These tests check the notification channel at the wire level. Every message travels as a
 * protobuf-net Message envelope, holding a type string and a serialized body, framed with a fixed
 * 32-bit big-endian length prefix. The first test frames a subscription with
 * TransportWrapper.Send, decodes it by hand, then feeds a prepared reply stream to Receive. The
 * second builds pushes, frames and reads them as the read loop does, and passes them by reflection
 * to the non-public ProcessIncomingMessage. The outcome is judged from what gets added to the
 * error log. Frame and Body build the server side of a stream.
 */
using System;
using System.IO;
using System.Reflection;
using com.garsatra.notificationcontrol.connectorserver.protobuf;
using Garsatra.AppSettings;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.Notifications.Net;
using Garsatra.Streaming.Translation;
using ProtoBuf;
using Xunit;
using ProtoLanguage = com.garsatra.notificationcontrol.connectorserver.protobuf.Language;

namespace Garsatra.Tests
{
	public class NotificationTests
	{
		static NotificationTests() { Sandbox.Init(); }

		[Fact]
		public void SubscriptionIsFramedAndItsAnswerPickedFromTheStream()
		{
			var wire = new MemoryStream();
			var subscribe = new NotificationSubscribeMessage { access_token = "tok-1", language = ProtoLanguage.RUSSIAN };
			TransportWrapper<NotificationSubscribeMessage>.Send(MessageTypes.NotificationSubscribe, subscribe, wire);
			byte[] bytes = wire.ToArray();
			// The first four bytes hold, most significant first, the length of everything after
			// them; bytes 00 00 00 2A, for example, would mean 42 more bytes follow.
			Assert.Equal(bytes.Length - 4, (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3]);
			wire.Position = 0;
			var message = Serializer.DeserializeWithLengthPrefix<Message>(wire, PrefixStyle.Fixed32BigEndian);
			Assert.Equal("notification_subscribe", message.message_type);
			// message_body holds the inner message serialized on its own, so it is decoded
			// separately.
			var sent = Serializer.Deserialize<NotificationSubscribeMessage>(new MemoryStream(message.message_body));
			Assert.Equal("tok-1", sent.access_token);
			Assert.Equal(ProtoLanguage.RUSSIAN, sent.language);

			// A push before the answer, and an answer with no body, read as null: Subscribe reads again.
			var reply = new MemoryStream();
			Frame(reply, "notification", Body(new NotificationMessage { type = "notification", parameters = new Map() }));
			Frame(reply, "notification_subscription_status", null);
			Frame(reply, "notification_subscription_status", Body(new NotificationSubsriptionStatusMessage { is_succed = true }));
			reply.Position = 0;
			// Each Receive call takes one frame, so these three calls walk the push, the empty
			// answer and the real answer in order.
			Assert.Null(TransportWrapper<NotificationSubsriptionStatusMessage>.Receive(reply));
			Assert.Null(TransportWrapper<NotificationSubsriptionStatusMessage>.Receive(reply));
			Assert.True(TransportWrapper<NotificationSubsriptionStatusMessage>.Receive(reply).is_succed);
		}

		[Fact]
		public void PushedNotificationReachesTheFrontUnlessAFieldIsMissing()
		{
			// The parameters are given as name, value pairs, and all four fields are present here.
			string errors = ErrorsDuring(() => Handle("notification", "image_url", "", "title", "Sale", "description", "50%", "action_url", "http://x/"));
			// The front is WPF: here it fails to load, after the message has been read.
			Assert.Contains("NotificationManager", errors);
			// With no field missing, no KeyNotFoundException is logged.
			Assert.DoesNotContain("KeyNotFoundException", errors);

			// Without "title" the field lookup throws KeyNotFoundException, which is logged before
			// the front is ever reached.
			errors = ErrorsDuring(() => Handle("notification", "image_url", "", "description", "50%", "action_url", "http://x/"));
			Assert.Contains("KeyNotFoundException", errors);
			Assert.DoesNotContain("NotificationManager", errors);
		}

		/// <summary>
		/// Frames a push of the given type and parameters as the server sends it, reads it as the
		/// read loop does and hands it to the threads' message handling.
		/// </summary>
		static void Handle(string type, params string[] parameters)
		{
			var push = new NotificationMessage { type = type, parameters = new Map() };
			// Stepping by two pairs each name with the value after it, which requires an even
			// number of strings.
			for (int i = 0; i < parameters.Length; i += 2)
				push.parameters.entries.Add(new MapEntry { name = parameters[i], string_value = parameters[i + 1] });
			var wire = new MemoryStream();
			Frame(wire, "notification", Body(push));
			wire.Position = 0;
			var message = Serializer.DeserializeWithLengthPrefix<Message>(wire, PrefixStyle.Fixed32BigEndian);
			// Passing true to GetType makes a missing type throw at once; the handler is a static
			// method, so it is invoked with a null target.
			typeof(SettingsManager).Assembly.GetType("Garsatra.Notifications.Net.NetNotificationsThreads", true)
				.GetMethod("ProcessIncomingMessage", BindingFlags.NonPublic | BindingFlags.Static)
				.Invoke(null, new object[] { message });
		}

		static string ErrorsDuring(Action action)
		{
			// Only the part of the error log written after this length is returned, which assumes
			// the log only grows while the action runs.
			int before = Logger.Instance.ReadErrors().Length;
			action();
			return Logger.Instance.ReadErrors().Substring(before);
		}

		static void Frame(Stream stream, string type, byte[] body)
		{
			// This is the same prefix style TransportWrapper uses, so the frames match what Send
			// writes and what Receive reads.
			Serializer.SerializeWithLengthPrefix(stream, new Message { message_type = type, message_body = body }, PrefixStyle.Fixed32BigEndian);
		}

		static byte[] Body<T>(T body)
		{
			// The body is written without a length prefix; only the envelope around it carries
			// one.
			var ms = new MemoryStream();
			Serializer.Serialize(ms, body);
			return ms.ToArray();
		}
	}
}
