/*
 * Defines the two protobuf messages of the permissions call and registers them with a file
 * descriptor. The reflection class decodes the embedded base64 descriptor once, in its static
 * constructor, and links each message type to its CLR class and parser. Each message's Descriptor
 * getter reaches back into that shared file descriptor by index. GetPermissionsRequest carries one
 * string and GetPermissionsResponse a repeated string list. Both keep unrecognized fields in
 * _unknownFields, so those fields survive a parse-then-write round trip. Default values are not
 * written, and merging skips empty scalars.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code
namespace Generated.BrariVan {
  /// <summary>Holder for reflection information generated from db/autobahn/entitlement_service.proto</summary>
  public static class EntitlementServiceReflection {
    #region Descriptor
    /// <summary>File descriptor for db/autobahn/entitlement_service.proto</summary>
    public static Google.Protobuf.Reflection.FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static Google.Protobuf.Reflection.FileDescriptor descriptor;

    /// <summary>
    /// Runs once, before the first use of Descriptor. Reading OptionsReflection.Descriptor makes
    /// that dependency's descriptor get built before this one.
    /// </summary>
    static EntitlementServiceReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiVkYi9hdXRvYmFobi9lbnRpdGxlbWVudF9zZXJ2aWNlLnByb3RvEgtkYi5h",
            "dXRvYmFobhoVaW50ZXJvcC9vcHRpb25zLnByb3RvIk4KFUdldFBlcm1pc3Np",
            "b25zUmVxdWVzdBIOCgZkb21haW4YASABKAk6JZLbBCFkYi5hdXRvYmFobi5H",
            "ZXRQZXJtaXNzaW9uc1JlcXVlc3QiVQoWR2V0UGVybWlzc2lvbnNSZXNwb25z",
            "ZRITCgtwZXJtaXNzaW9ucxgBIAMoCTomktsEImRiLmF1dG9iYWhuLkdldFBl",
            "cm1pc3Npb25zUmVzcG9uc2UykwEKEkVudGl0bGVtZW50U2VydmljZRJZCg5H",
            "ZXRQZXJtaXNzaW9ucxIiLmRiLmF1dG9iYWhuLkdldFBlcm1pc3Npb25zUmVx",
            "dWVzdBojLmRiLmF1dG9iYWhuLkdldFBlcm1pc3Npb25zUmVzcG9uc2UaIpLb",
            "BB5kYi5hdXRvYmFobi5FbnRpdGxlbWVudFNlcnZpY2VCGKoCFUdlbmVyYXRl",
            "ZC5EYi5BdXRvYmFobmIGcHJvdG8z"));
      // The type-info array must list the CLR types in the same order as the message types in the
      // descriptor data, because MessageTypes[0] and [1] below are looked up by that position. The
      // name arrays give the C# property for each field.
      descriptor = Google.Protobuf.Reflection.FileDescriptor.FromGeneratedCode(descriptorData,
          new Google.Protobuf.Reflection.FileDescriptor[] { global::Generated.Interop.OptionsReflection.Descriptor, },
          new Google.Protobuf.Reflection.GeneratedClrTypeInfo(null, new Google.Protobuf.Reflection.GeneratedClrTypeInfo[] {
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.GetPermissionsRequest), global::Generated.BrariVan.GetPermissionsRequest.Parser, new[]{ "Domain" }, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.GetPermissionsResponse), global::Generated.BrariVan.GetPermissionsResponse.Parser, new[]{ "Permissions" }, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  public sealed class GetPermissionsRequest : Google.Protobuf.IMessage<GetPermissionsRequest> {
    /// <summary> Field number for the "Domain" field. </summary>
    public const int DomainFieldNumber = 1;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static Google.Protobuf.MessageParser<GetPermissionsRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      // Index 0 is this message's slot in the file descriptor. Reading it forces the reflection
      // class's static constructor to run.
      get { return global::Generated.BrariVan.EntitlementServiceReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsRequest(GetPermissionsRequest other) : this() {
      // Strings are immutable, so the copy can hold the same domain_ reference without later edits
      // to one showing in the other.
      domain_ = other.domain_;
      _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsRequest Clone() {
      return new GetPermissionsRequest(this);
    }

    /// <summary>
    /// Starts as the empty string and cannot become null, since the setter rejects null. That is
    /// why Length checks elsewhere need no null guard.
    /// </summary>
    private string domain_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Domain {
      get { return domain_; }
      set {
        // Assigning null throws via CheckNotNull. To clear the field, assign an empty string,
        // which is also the value left off the wire.
        domain_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as GetPermissionsRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GetPermissionsRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Uses ordinal string comparison. Unknown fields also take part, so two requests with the
      // same Domain but different unread fields are unequal.
      if (Domain != other.Domain) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // An empty Domain adds nothing, so a fresh request hashes to 1. This matches Equals treating
      // any two fresh requests as equal.
      if (Domain.Length != 0) hash ^= Domain.GetHashCode();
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
      // Empty strings are the proto3 default and are not written at all.
      if (Domain.Length != 0) {
        // Tag 10 is field number 1 shifted left three bits, combined with wire type 2
        // (length-delimited): (1 << 3) | 2 = 10.
        output.WriteRawTag(10);
        output.WriteString(Domain);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Domain.Length != 0) {
        // Counts one byte for the tag plus the length prefix and the UTF-8 bytes. For Domain "abc"
        // that is 1 + (1 + 3) = 5, which must match what WriteTo emits.
        size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Domain);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(GetPermissionsRequest other) {
      if (other == null) {
        return;
      }
      // An empty Domain in other is treated as unset and does not overwrite a value already here,
      // so merging cannot clear the field.
      if (other.Domain.Length != 0) {
        Domain = other.Domain;
      }
      _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Google.Protobuf.CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. If tag 10 appears more
      // than once, the last value wins.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag other than 10 is kept in the unknown set instead of being dropped, so
            // WriteTo writes it back out.
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            Domain = input.ReadString();
            break;
          }
        }
      }
    }

    /// <summary>
    /// Shared parser whose factory makes an empty request that MergeFrom then fills.
    /// </summary>
    private static readonly Google.Protobuf.MessageParser<GetPermissionsRequest> _parser = new Google.Protobuf.MessageParser<GetPermissionsRequest>(() => new GetPermissionsRequest());
    private Google.Protobuf.UnknownFieldSet _unknownFields;

  }

  public sealed class GetPermissionsResponse : Google.Protobuf.IMessage<GetPermissionsResponse> {
    /// <summary> Field number for the "Permissions" field. </summary>
    public const int PermissionsFieldNumber = 1;
    /// <summary>
    /// Codec for tag 10, used both to write each permission and to read entries back.
    /// </summary>
    private static readonly Google.Protobuf.FieldCodec<string> _repeated_permissions_codec
        = Google.Protobuf.FieldCodec.ForString(10);
    /// <summary>
    /// Readonly and never null, so callers change the list through Permissions rather than
    /// replacing it.
    /// </summary>
    private readonly Google.Protobuf.Collections.RepeatedField<string> permissions_ = new Google.Protobuf.Collections.RepeatedField<string>();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static Google.Protobuf.MessageParser<GetPermissionsResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      // Index 1 is the second message type in the same file descriptor.
      get { return global::Generated.BrariVan.EntitlementServiceReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsResponse(GetPermissionsResponse other) : this() {
      // The list is cloned, so adding to the copy's Permissions does not change this instance.
      permissions_ = other.permissions_.Clone();
      _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsResponse Clone() {
      return new GetPermissionsResponse(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Google.Protobuf.Collections.RepeatedField<string> Permissions {
      get { return permissions_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as GetPermissionsResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GetPermissionsResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Lists compare element by element in order, so ["a","b"] and ["b","a"] are unequal.
      if(!permissions_.Equals(other.permissions_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // The list's hash is always mixed in, even when the list is empty, unlike the request's
      // Domain check.
      hash ^= permissions_.GetHashCode();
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
      // Writes one tag-10 record per element. An empty list writes nothing.
      permissions_.WriteTo(output, _repeated_permissions_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Each element costs a tag byte plus its length-prefixed string. For ["ab","c"] that gives
      // (1+1+2) + (1+1+1) = 7.
      size += permissions_.CalculateSize(_repeated_permissions_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(GetPermissionsResponse other) {
      if (other == null) {
        return;
      }
      // Repeated fields are appended, not replaced: merging ["b"] into ["a"] leaves ["a","b"].
      permissions_.Add(other.permissions_);
      _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Google.Protobuf.CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Each tag-10 record adds one entry, so repeated occurrences build up in read order.
            permissions_.AddEntriesFrom(input, _repeated_permissions_codec);
            break;
          }
        }
      }
    }

    private static readonly Google.Protobuf.MessageParser<GetPermissionsResponse> _parser = new Google.Protobuf.MessageParser<GetPermissionsResponse>(() => new GetPermissionsResponse());
    private Google.Protobuf.UnknownFieldSet _unknownFields;

  }

  #endregion

}

#endregion Designer generated code
