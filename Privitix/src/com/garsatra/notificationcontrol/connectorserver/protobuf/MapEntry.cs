/*
 * Defines a protobuf-net contract for one named map entry. The name in field 1 is required, and
 * the value is a string, a 64-bit integer or a nested Map in fields 2 to 4. Unknown fields read
 * from the wire are kept in the extension object.
 */
namespace com.garsatra.notificationcontrol.connectorserver.protobuf {
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MapEntry")]
	public class MapEntry : global::ProtoBuf.IExtensible {
		public MapEntry() {}
		
		private string _name;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string name {
			get { return _name; }
			set { _name = value; }
		}
		/// <summary>
		/// Starts as "" to match its DefaultValue, so an absent field reads back as an empty
		/// string; a value equal to the declared default is not written.
		/// </summary>
		private string _string_value = "";
		[global::System.ComponentModel.DefaultValue("")]
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"string_value", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string string_value {
			get { return _string_value; }
			set { _string_value = value; }
		}
		/// <summary>
		/// TwosComplement writes a plain varint, so a negative number takes ten bytes instead of
		/// using the zigzag form.
		/// </summary>
		private long _long_value = default(long);
		[global::System.ComponentModel.DefaultValue(default(long))]
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"long_value", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long long_value {
			get { return _long_value; }
			set { _long_value = value; }
		}
		/// <summary>
		/// null means no nested map is present.
		/// </summary>
		private Map _map_value = null;
		[global::System.ComponentModel.DefaultValue(null)]
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"map_value", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public Map map_value {
			get { return _map_value; }
			set { _map_value = value; }
		}
		/// <summary>
		/// Holds extension data; it is created on request through GetExtensionObject.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	  }
	
}
