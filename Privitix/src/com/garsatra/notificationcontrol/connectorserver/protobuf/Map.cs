/*
 * A protobuf-net message that carries a repeated list of MapEntry values as field 1, plus
 * extension storage for fields with no matching member.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;

namespace com.garsatra.notificationcontrol.connectorserver.protobuf {
    [Serializable(), ProtoContract(Name="Map")]
    public class Map : global::ProtoBuf.IExtensible
    {
        public Map() {}
    
        [ProtoMember(1, Name="entries", DataFormat = DataFormat.Default)]
        public List<MapEntry> entries
        {
          get { return _entries; }
        }
        /// <summary>
        /// Created up front and read-only, so it is never null and deserialization adds entries to
        /// this list.
        /// </summary>
        private readonly List<MapEntry> _entries = new List<MapEntry>();
    
        private IExtension extensionObject;
    
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
