/*
 * Protocol Buffers enum for language: English is 0 and Russian is 1 on the wire.
 */
using ProtoBuf;

namespace com.garsatra.notificationcontrol.connectorserver.protobuf
{
    [ProtoContract(Name=@"Language")]
    public enum Language
    {
            
            [ProtoEnum(Name=@"ENGLISH", Value=0)]
            ENGLISH = 0,
            
            [ProtoEnum(Name=@"RUSSIAN", Value=1)]
            RUSSIAN = 1
    }
}
