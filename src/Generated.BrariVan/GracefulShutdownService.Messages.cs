/*
 * Defines the request and response messages for the shutdown preparation call; neither declares
 * any field. The reflection class decodes the embedded base64 descriptor once, in its static
 * constructor, and links both message classes to it. Each class's Descriptor getter picks its
 * entry by index. With no known fields, every tag read from input goes into _unknownFields.
 * Equality, hashing, size and output therefore depend on that set alone.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code
namespace Generated.BrariVan {
  /// <summary>Holder for reflection information generated from db/autobahn/graceful_shutdown_service.proto</summary>
  public static class GracefulShutdownServiceReflection {
    #region Descriptor
    /// <summary>File descriptor for db/autobahn/graceful_shutdown_service.proto</summary>
    public static Google.Protobuf.Reflection.FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static Google.Protobuf.Reflection.FileDescriptor descriptor;

    /// <summary>
    /// Runs once, before the first Descriptor read. It also forces the options file descriptor to
    /// be built, since this file depends on it.
    /// </summary>
    static GracefulShutdownServiceReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CitkYi9hdXRvYmFobi9ncmFjZWZ1bF9zaHV0ZG93bl9zZXJ2aWNlLnByb3Rv",
            "EgtkYi5hdXRvYmFobhoVaW50ZXJvcC9vcHRpb25zLnByb3RvIkQKGFByZXBh",
            "cmVUb1NodXRkb3duUmVxdWVzdDooktsEJGRiLmF1dG9iYWhuLlByZXBhcmVU",
            "b1NodXRkb3duUmVxdWVzdCJGChlQcmVwYXJlVG9TaHV0ZG93blJlc3BvbnNl",
            "OimS2wQlZGIuYXV0b2JhaG4uUHJlcGFyZVRvU2h1dGRvd25SZXNwb25zZTKm",
            "AQoXR3JhY2VmdWxTaHV0ZG93blNlcnZpY2USYgoRUHJlcGFyZVRvU2h1dGRv",
            "d24SJS5kYi5hdXRvYmFobi5QcmVwYXJlVG9TaHV0ZG93blJlcXVlc3QaJi5k",
            "Yi5hdXRvYmFobi5QcmVwYXJlVG9TaHV0ZG93blJlc3BvbnNlGieS2wQjZGIu",
            "YXV0b2JhaG4uR3JhY2VmdWxTaHV0ZG93blNlcnZpY2VCGKoCFUdlbmVyYXRl",
            "ZC5EYi5BdXRvYmFobmIGcHJvdG8z"));
      // The null name arrays reflect that neither message has fields. The type infos must stay in
      // the descriptor's message order, because the classes below look themselves up as
      // MessageTypes[0] and [1].
      descriptor = Google.Protobuf.Reflection.FileDescriptor.FromGeneratedCode(descriptorData,
          new Google.Protobuf.Reflection.FileDescriptor[] { global::Generated.Interop.OptionsReflection.Descriptor, },
          new Google.Protobuf.Reflection.GeneratedClrTypeInfo(null, new Google.Protobuf.Reflection.GeneratedClrTypeInfo[] {
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.PrepareToShutdownRequest), global::Generated.BrariVan.PrepareToShutdownRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.PrepareToShutdownResponse), global::Generated.BrariVan.PrepareToShutdownResponse.Parser, null, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  public sealed class PrepareToShutdownRequest : Google.Protobuf.IMessage<PrepareToShutdownRequest> {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static Google.Protobuf.MessageParser<PrepareToShutdownRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      // Slot 0 of this file's message types. The first read triggers the reflection class's static
      // constructor.
      get { return global::Generated.BrariVan.GracefulShutdownServiceReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PrepareToShutdownRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PrepareToShutdownRequest(PrepareToShutdownRequest other) : this() {
      // The unknown field set is the only state there is to carry over to the copy.
      _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PrepareToShutdownRequest Clone() {
      return new PrepareToShutdownRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as PrepareToShutdownRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PrepareToShutdownRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // With no declared fields, two requests are equal exactly when their unknown sets are equal.
      // The static object.Equals also returns true when both sets are null.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // A request with no unknown fields hashes to 1, matching the fact that all such requests are
      // equal.
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(Google.Protobuf.CodedOutputStream output) {
      // A request with nothing unknown writes zero bytes, and that empty payload is a valid
      // encoding of the message.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Must equal the bytes WriteTo emits. Here that is only the unknown set, so an empty request
      // is 0 bytes.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PrepareToShutdownRequest other) {
      if (other == null) {
        return;
      }
      // Merging only combines unknown fields. A null other is ignored.
      _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Google.Protobuf.CodedInputStream input) {
      uint tag;
      // No case matches any tag, so each field read is stored as unknown until ReadTag returns 0
      // at the end of input. Any field present in the input is therefore kept and written back by
      // WriteTo.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
        }
      }
    }

    /// <summary>
    /// Shared parser whose factory returns an empty request for MergeFrom to fill.
    /// </summary>
    private static readonly Google.Protobuf.MessageParser<PrepareToShutdownRequest> _parser = new Google.Protobuf.MessageParser<PrepareToShutdownRequest>(() => new PrepareToShutdownRequest());
    private Google.Protobuf.UnknownFieldSet _unknownFields;

  }

  public sealed class PrepareToShutdownResponse : Google.Protobuf.IMessage<PrepareToShutdownResponse> {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static Google.Protobuf.MessageParser<PrepareToShutdownResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      // Slot 1 of the same file descriptor. It shares the reflection class's one-time
      // initialization with the request.
      get { return global::Generated.BrariVan.GracefulShutdownServiceReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PrepareToShutdownResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PrepareToShutdownResponse(PrepareToShutdownResponse other) : this() {
      // Copies nothing but the unknown fields, since the response declares no fields of its own.
      _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PrepareToShutdownResponse Clone() {
      return new PrepareToShutdownResponse(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as PrepareToShutdownResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PrepareToShutdownResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Equality rests only on the unknown sets, as with the request type.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts from 1 and mixes in the unknown set's hash only when one exists.
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(Google.Protobuf.CodedOutputStream output) {
      if (_unknownFields != null) {
        // Output is exactly the kept unknown fields. With none, the serialized response is empty.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (_unknownFields != null) {
        // Kept in step with WriteTo. It is 0 for a response built here, and nonzero only after
        // unknown input has been parsed or merged in.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PrepareToShutdownResponse other) {
      if (other == null) {
        return;
      }
      // A null other returns early. Otherwise the two unknown sets are combined.
      _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Google.Protobuf.CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Every tag falls to default, since there are no declared fields to match.
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
        }
      }
    }

    /// <summary>
    /// Static and shared by every caller of Parser.
    /// </summary>
    private static readonly Google.Protobuf.MessageParser<PrepareToShutdownResponse> _parser = new Google.Protobuf.MessageParser<PrepareToShutdownResponse>(() => new PrepareToShutdownResponse());
    private Google.Protobuf.UnknownFieldSet _unknownFields;

  }

  #endregion

}

#endregion Designer generated code
