#pragma warning disable 1591

namespace com.garsatra.notificationcontrol.connectorserver.protobuf
{
  /// <summary>
  /// Sent once per connection by Subscribe. Field 1 carries the decrypted access token and field 2
  /// the language.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"NotificationSubscribeMessage")]
  public class NotificationSubscribeMessage : global::ProtoBuf.IExtensible
  {
    public NotificationSubscribeMessage() {}
    
    private string _access_token;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"access_token", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string access_token
    {
      get { return _access_token; }
      set { _access_token = value; }
    }
    private com.garsatra.notificationcontrol.connectorserver.protobuf.Language _language = com.garsatra.notificationcontrol.connectorserver.protobuf.Language.ENGLISH;
    /// <summary>
    /// With this default and IsRequired false, protobuf-net omits the field when the language is
    /// ENGLISH, so the server sees it as absent.
    /// </summary>
    [global::System.ComponentModel.DefaultValue(com.garsatra.notificationcontrol.connectorserver.protobuf.Language.ENGLISH)]
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"language", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public com.garsatra.notificationcontrol.connectorserver.protobuf.Language language
    {
      get { return _language; }
      set { _language = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// Unknown fields are kept in extensionObject, which is created only when createIfMissing is
    /// true.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// The server's reply to a subscription; is_succed decides whether the reader loop starts.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"NotificationSubsriptionStatusMessage")]
  public class NotificationSubsriptionStatusMessage : global::ProtoBuf.IExtensible
  {
    public NotificationSubsriptionStatusMessage() {}
    
    private bool _is_succed;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"is_succed", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool is_succed
    {
      get { return _is_succed; }
      set { _is_succed = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// Decoded from the message_body of each notification transport message.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"NotificationMessage")]
  public class NotificationMessage : global::ProtoBuf.IExtensible
  {
    public NotificationMessage() {}
    
    /// <summary>
    /// Null when field 1 is absent. Reading parameters.entries in a handler then throws, and
    /// ProcessIncomingMessage's catch drops the notification.
    /// </summary>
    private Map _parameters = null;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"parameters", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public Map parameters
    {
      get { return _parameters; }
      set { _parameters = value; }
    }
    private string _type;
    /// <summary>
    /// Required field holding the dispatch key, such as notification or new_inbox_message.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string type
    {
      get { return _type; }
      set { _type = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}

#pragma warning restore 1591
