/*
 * Declares protobuf-net contracts for six messages: an empty manifest, an answer with an
 * acceptance flag and an optional id, two frame messages with size and content, and a
 * two-coordinate Mouse message. The second frame message adds a top and left position to the
 * first. Each class implements IExtensible, so fields it does not know are kept in its
 * extensionObject and survive a read and rewrite. Field numbers in ProtoMember identify fields on
 * the wire, so changing one breaks exchange with any peer that uses the old numbers.
 */
using System.ComponentModel;
using ProtoBuf;

namespace com.garsatra.system.translation {
	[System.Serializable, ProtoContract(Name = @"TranslatorManifest")]
	public partial class TranslatorManifest : IExtensible {
		#region IExtensible Members

		/// <summary>
		/// With no fields declared, a TranslatorManifest serializes to zero bytes unless extension
		/// data was captured when it was read.
		/// </summary>
		private IExtension extensionObject;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

		#endregion
	}

	[System.Serializable, ProtoContract(Name = @"TranslatorAnswer")]
	public partial class TranslatorAnswer : IExtensible {
		public TranslatorAnswer() {}
		private bool _is_accepted;
		/// <summary>
		/// IsRequired makes protobuf-net always write the field, so is_accepted is sent even when
		/// it is false.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name = @"is_accepted", DataFormat = DataFormat.Default)]
		public bool is_accepted {
			get { return _is_accepted; }
			set { _is_accepted = value; }
		}

		private string _translation_id = "";
		/// <summary>
		/// Because the default matches the "" initializer, an empty id is left out when writing and
		/// reads back as "" when absent.
		/// </summary>
		[DefaultValue("")]
		[ProtoMember(2, IsRequired = false, Name = @"translation_id", DataFormat = DataFormat.Default)]
		public string translation_id {
			get { return _translation_id; }
			set { _translation_id = value; }
		}
		#region IExtensible Members

		private IExtension extensionObject;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

		#endregion
	}

	[System.Serializable, ProtoContract(Name = @"FrameKey")]
	public partial class FrameKey : IExtensible {
		public FrameKey() {}
		private bool _is_key;

		[ProtoMember(1, IsRequired = true, Name = @"is_key", DataFormat = DataFormat.Default)]
		public bool is_key {
			get { return _is_key; }
			set { _is_key = value; }
		}

		private int _height;
		/// <summary>
		/// TwosComplement writes the value as a plain varint, so a height of 480 takes two bytes
		/// while any negative number, such as -1, takes ten.
		/// </summary>
		[ProtoMember(2, IsRequired = true, Name = @"height", DataFormat = DataFormat.TwosComplement)]
		public int height {
			get { return _height; }
			set { _height = value; }
		}

		private int _width;
		[ProtoMember(3, IsRequired = true, Name = @"width", DataFormat = DataFormat.TwosComplement)]
		public int width {
			get { return _width; }
			set { _width = value; }
		}

		private byte[] _content;
		/// <summary>
		/// Content is required and has no default, so it is always written; an empty array goes out
		/// as the field tag followed by a zero length.
		/// </summary>
		[ProtoMember(4, IsRequired = true, Name = @"content", DataFormat = DataFormat.Default)]
		public byte[] content {
			get { return _content; }
			set { _content = value; }
		}
		#region IExtensible Members

		private IExtension extensionObject;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

		#endregion
	}

	[System.Serializable, ProtoContract(Name = @"FrameNotKey")]
	public partial class FrameNotKey : IExtensible {
		public FrameNotKey() {}
		private bool _is_key;

		[ProtoMember(1, IsRequired = true, Name = @"is_key", DataFormat = DataFormat.Default)]
		public bool is_key {
			get { return _is_key; }
			set { _is_key = value; }
		}

		private int _height;
		[ProtoMember(2, IsRequired = true, Name = @"height", DataFormat = DataFormat.TwosComplement)]
		public int height {
			get { return _height; }
			set { _height = value; }
		}

		private int _width;
		[ProtoMember(3, IsRequired = true, Name = @"width", DataFormat = DataFormat.TwosComplement)]
		public int width {
			get { return _width; }
			set { _width = value; }
		}

		private byte[] _content;
		[ProtoMember(4, IsRequired = true, Name = @"content", DataFormat = DataFormat.Default)]
		public byte[] content {
			get { return _content; }
			set { _content = value; }
		}
		/// <summary>
		/// Top and left use numbers 5 and 6, after the four fields FrameNotKey shares with
		/// FrameKey, so fields 1 to 4 line up in both contracts.
		/// </summary>
		private int _top;
		[ProtoMember(5, IsRequired = true, Name = @"top", DataFormat = DataFormat.TwosComplement)]
		public int top {
			get { return _top; }
			set { _top = value; }
		}

		private int _left;
		[ProtoMember(6, IsRequired = true, Name = @"left", DataFormat = DataFormat.TwosComplement)]
		public int left {
			get { return _left; }
			set { _left = value; }
		}
		#region IExtensible Members

		private IExtension extensionObject;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

		#endregion
	}

	[System.Serializable, ProtoContract(Name = @"Mouse")]
	public partial class Mouse : IExtensible {
		public Mouse() {}

		private int _top;
		/// <summary>
		/// Numbering here is independent of FrameNotKey: in Mouse, top is field 1 and left is field
		/// 2, whereas there they are 5 and 6.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name = @"top", DataFormat = DataFormat.TwosComplement)]
		public int top {
			get { return _top; }
			set { _top = value; }
		}

		private int _left;
		[ProtoMember(2, IsRequired = true, Name = @"left", DataFormat = DataFormat.TwosComplement)]
		public int left {
			get { return _left; }
			set { _left = value; }
		}
		#region IExtensible Members

		private IExtension extensionObject;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

		#endregion
	}
}
