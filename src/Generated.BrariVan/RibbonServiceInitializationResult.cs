/*
 * Defines two protobuf message classes: RibbonServiceInitializationResult with one bytes field and
 * WindowHandle with two. Every field is a ByteString that starts as ByteString.Empty, and the
 * setters reject null. Each class sizes itself with CalculateSize, writes itself with WriteTo and
 * reads itself with MergeFrom over a CodedInputStream. Fields with tags it does not recognise go
 * into an UnknownFieldSet and are written back out after the known ones. Both classes take their
 * descriptors from AppLaunchRibbonServiceReflection by index, and equality, hashing, cloning and
 * merging all walk the known fields in field-number order.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan {

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed partial class RibbonServiceInitializationResult : pb::IMessage<RibbonServiceInitializationResult>
{
    /// <summary>
    /// One parser is shared by all callers; its factory makes an empty instance, which parsing then
    /// fills through MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<RibbonServiceInitializationResult> _parser = new pb::MessageParser<RibbonServiceInitializationResult>(() => new RibbonServiceInitializationResult());
    /// <summary>
    /// Stays null until an unrecognised field is read or merged in; writing, sizing, hashing and
    /// equality all treat null as having no unknown fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<RibbonServiceInitializationResult> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 must stay in step with the first entry of the type table in
      // AppLaunchRibbonServiceReflection.
      get { return global::Generated.BrariVan.AppLaunchRibbonServiceReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public RibbonServiceInitializationResult() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public RibbonServiceInitializationResult(RibbonServiceInitializationResult other) : this() {
      // ByteString is immutable, so sharing the instance is enough for an independent copy, while
      // the mutable unknown-field set is cloned.
      processId_ = other.processId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public RibbonServiceInitializationResult Clone() {
      return new RibbonServiceInitializationResult(this);
    }

    public const int ProcessIdFieldNumber = 1;
    private pb::ByteString processId_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pb::ByteString ProcessId {
      get { return processId_; }
      set {
        // Null is rejected with an exception here, which lets the Length checks elsewhere skip a
        // null test.
        processId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as RibbonServiceInitializationResult);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(RibbonServiceInitializationResult other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // ByteString's != compares contents rather than references, so two messages parsed from the
      // same bytes compare equal.
      if (ProcessId != other.ProcessId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // An empty field is left out of the hash, just as WriteTo leaves it out, so a default
      // message hashes to 1.
      if (ProcessId.Length != 0) hash ^= ProcessId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // Tag 10 is field 1 shifted left three bits (1 << 3 = 8) plus wire type 2 for
      // length-delimited data. An empty value is skipped, so a default message serialises to zero
      // bytes.
      if (ProcessId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(ProcessId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (ProcessId.Length != 0) {
        // The size is one tag byte plus the length prefix and the data; a 4-byte ProcessId gives 1
        // + 1 + 4 = 6.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(ProcessId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(RibbonServiceInitializationResult other) {
      if (other == null) {
        return;
      }
      // Under proto3 rules an empty value counts as unset, so merging never clears a value this
      // message already holds.
      if (other.ProcessId.Length != 0) {
        ProcessId = other.ProcessId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unrecognised tags are kept rather than dropped, so a later WriteTo passes them on.
            // This includes field 1 when it arrives with a different wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If field 1 appears more than once, each read overwrites the last, so the final
            // occurrence wins.
            ProcessId = input.ReadBytes();
            break;
          }
        }
      }
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class WindowHandle : pb::IMessage<WindowHandle>
  {
    private static readonly pb::MessageParser<WindowHandle> _parser = new pb::MessageParser<WindowHandle>(() => new WindowHandle());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<WindowHandle> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 must match the second entry of the type table in AppLaunchRibbonServiceReflection.
      get { return global::Generated.BrariVan.AppLaunchRibbonServiceReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public WindowHandle() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public WindowHandle(WindowHandle other) : this() {
      // Both ByteString fields are shared rather than copied because ByteString cannot be changed
      // after creation.
      windowHandle_ = other.windowHandle_;
      processId_ = other.processId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public WindowHandle Clone() {
      return new WindowHandle(this);
    }

    /// <summary>
    /// The trailing underscore in these names exists because C# does not allow a member to share
    /// its enclosing class's name.
    /// </summary>
    public const int WindowHandle_FieldNumber = 1;
    private pb::ByteString windowHandle_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pb::ByteString WindowHandle_ {
      get { return windowHandle_; }
      set {
        windowHandle_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public const int ProcessIdFieldNumber = 2;
    private pb::ByteString processId_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pb::ByteString ProcessId {
      get { return processId_; }
      set {
        processId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as WindowHandle);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(WindowHandle other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Known fields are compared in field-number order, and the unknown fields are compared last.
      if (WindowHandle_ != other.WindowHandle_) return false;
      if (ProcessId != other.ProcessId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // The hash XORs in each non-empty field, so when both fields hold the same bytes their
      // hashes cancel and the result is 1.
      if (WindowHandle_.Length != 0) hash ^= WindowHandle_.GetHashCode();
      if (ProcessId.Length != 0) hash ^= ProcessId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (WindowHandle_.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(WindowHandle_);
      }
      if (ProcessId.Length != 0) {
        // Tag 18 is field 2 shifted left three bits (2 << 3 = 16) plus wire type 2.
        output.WriteRawTag(18);
        output.WriteBytes(ProcessId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (WindowHandle_.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(WindowHandle_);
      }
      // Each non-empty field adds one tag byte plus its length prefix and data; field numbers up
      // to 15 fit in a one-byte tag.
      if (ProcessId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(ProcessId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(WindowHandle other) {
      if (other == null) {
        return;
      }
      // Each field is merged on its own, so an empty field in other leaves the matching value here
      // untouched.
      if (other.WindowHandle_.Length != 0) {
        WindowHandle_ = other.WindowHandle_;
      }
      if (other.ProcessId.Length != 0) {
        ProcessId = other.ProcessId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            WindowHandle_ = input.ReadBytes();
            break;
          }
          // Field 2 arrives as tag 18; as with field 1, a repeated occurrence replaces the earlier
          // value.
          case 18: {
            ProcessId = input.ReadBytes();
            break;
          }
        }
      }
    }
  }

    #endregion

}

#endregion Designer generated code
