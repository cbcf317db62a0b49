/*
 * Defines the protobuf-net contract for a Message with a required string field 1 and an optional
 * byte-array field 2. Implementing IExtensible keeps any fields the contract does not know in
 * extensionObject instead of dropping them.
 */
using System.ComponentModel;
using ProtoBuf;

namespace Garsatra.Streaming.Translation {

	[System.Serializable, ProtoContract(Name = @"Message")]
	public partial class Message : IExtensible {
		public Message() {}
		private string _message_type;

		[ProtoMember(1, IsRequired = true, Name = @"message_type", DataFormat = DataFormat.Default)]
		public string message_type {
			get { return _message_type; }
			set { _message_type = value; }
		}

		private byte[] _message_body;
		/// <summary>
		/// With null as the declared default, a null body is left off the wire, and a message
		/// without field 2 reads back with a null body.
		/// </summary>
		[DefaultValue((byte[])null)]
		[ProtoMember(2, IsRequired = false, Name = @"message_body", DataFormat = DataFormat.Default)]
		public byte[] message_body {
			get { return _message_body; }
			set { _message_body = value; }
		}
		#region IExtensible Members

		private IExtension extensionObject;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

		#endregion
	}
}
