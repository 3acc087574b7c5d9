#pragma warning disable 0219, 1591
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan {
  #region Messages
  /// <summary>
  /// Request to RelativeLaunchApp method.
  /// </summary>
  public sealed class RelativeLaunchAppRequest : pb::IMessage<RelativeLaunchAppRequest> {
    private static readonly pb::MessageParser<RelativeLaunchAppRequest> _parser = new pb::MessageParser<RelativeLaunchAppRequest>(() => new RelativeLaunchAppRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<RelativeLaunchAppRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // The index is this message's position among the top-level messages in the schema file, so
      // reordering messages there changes it.
      get { return global::Generated.BrariVan.MagnetoLaunchServiceReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>Field number for the "Request" field.</summary>
    public const int RequestFieldNumber = 1;
    private global::Generated.BrariVan.LaunchAppRequest request_;

    /// <summary>Field number for the "RelativeTo" field.</summary>
    public const int RelativeToFieldNumber = 2;
    private string relativeTo_ = "";

    /// <summary>Field number for the "Target" field.</summary>
    public const int TargetFieldNumber = 3;
    /// <summary>
    /// Left is the enum's zero value, so an unset Target reads as Left. It is also never written to
    /// the wire.
    /// </summary>
    private global::Generated.BrariVan.RelativeLaunchTarget target_ = global::Generated.BrariVan.RelativeLaunchTarget.Left;

    /// <summary>Field number for the "KeepHostSize" field.</summary>
    public const int KeepHostSizeFieldNumber = 4;
    private bool keepHostSize_;

    /// <summary>Field number for the "RelativePercentage" field.</summary>
    public const int RelativePercentageFieldNumber = 5;
    private int relativePercentage_;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public RelativeLaunchAppRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public RelativeLaunchAppRequest(RelativeLaunchAppRequest other) : this() {
      // The nested message is deep-cloned so the copy and the source never share it. The other
      // fields are value types or immutable strings.
      Request = other.request_ != null ? other.Request.Clone() : null;
      relativeTo_ = other.relativeTo_;
      target_ = other.target_;
      keepHostSize_ = other.keepHostSize_;
      relativePercentage_ = other.relativePercentage_;
      // Unknown fields are cloned too, so the copy re-serializes to the same bytes as the source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public RelativeLaunchAppRequest Clone() {
      return new RelativeLaunchAppRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Generated.BrariVan.LaunchAppRequest Request {
      get { return request_; }
      set {
        request_ = value;
      }
    }

    /// <summary>
    /// Application alias to relate to.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public string RelativeTo {
      get { return relativeTo_; }
      set {
        // Null is rejected. The empty string is the unset value and is not serialized.
        relativeTo_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>
    /// Place where to show the host window relatively to the client window
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Generated.BrariVan.RelativeLaunchTarget Target {
      get { return target_; }
      set {
        target_ = value;
      }
    }

    /// <summary>
    /// If true the host window will approximately saves its size when shown inside the client
    /// For example : if host window was 800x600, and client is 1920x1080 then host window size will be 800x600, and it will be placed inside the client,
    /// Otherwise if KeepHostSize is false, then host window will be resize to the half of the client size and placed inside it :
    /// 960 x 540 and either placed top or bottom, left or right.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool KeepHostSize {
      get { return keepHostSize_; }
      set {
        keepHostSize_ = value;
      }
    }

    /// <summary>
    /// If specified will custom set the relative  percentage of the host window regardless of it size.
    /// For example if client is 1920x1080 relatively percentage is 25, then host window will be 480x270,
    /// but if the size of the host window is bigger or smaller than that, then host window will be set to the approximated size.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int RelativePercentage {
      get { return relativePercentage_; }
      set {
        // No range is enforced here. Zero cannot be told apart from an unset value.
        relativePercentage_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      return Equals(other as RelativeLaunchAppRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(RelativeLaunchAppRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Request, other.Request)) return false;
      // String comparison is ordinal and case-sensitive.
      if (RelativeTo != other.RelativeTo) return false;
      if (Target != other.Target) return false;
      if (KeepHostSize != other.KeepHostSize) return false;
      if (RelativePercentage != other.RelativePercentage) return false;
      // Unknown fields count toward equality, so two messages with identical known fields can
      // still differ.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      // Only non-default fields are mixed in, matching WriteTo. A message with every field at its
      // default hashes to 1.
      int hash = 1;
      if (request_ != null) hash ^= Request.GetHashCode();
      if (RelativeTo.Length != 0) hash ^= RelativeTo.GetHashCode();
      if (Target != global::Generated.BrariVan.RelativeLaunchTarget.Left) hash ^= Target.GetHashCode();
      if (KeepHostSize != false) hash ^= KeepHostSize.GetHashCode();
      if (RelativePercentage != 0) hash ^= RelativePercentage.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output) {
      if (request_ != null) {
        // Tag = (field number << 3) | wire type. Field 1, length-delimited (2), gives 8 + 2 = 10.
        output.WriteRawTag(10);
        output.WriteMessage(Request);
      }
      if (RelativeTo.Length != 0) {
        // Field 2, length-delimited: 16 + 2 = 18.
        output.WriteRawTag(18);
        output.WriteString(RelativeTo);
      }
      if (Target != global::Generated.BrariVan.RelativeLaunchTarget.Left) {
        // Field 3, varint (0): 24. Enums go on the wire as their int value.
        output.WriteRawTag(24);
        output.WriteEnum((int) Target);
      }
      if (KeepHostSize != false) {
        // Field 4, varint: 32.
        output.WriteRawTag(32);
        output.WriteBool(KeepHostSize);
      }
      if (RelativePercentage != 0) {
        // Field 5, varint: 40. A negative value is sign-extended and takes 10 bytes.
        output.WriteRawTag(40);
        output.WriteInt32(RelativePercentage);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      int size = 0;
      if (request_ != null) {
        // Each tag costs one byte because every field number here is below 16.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Request);
      }
      if (RelativeTo.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RelativeTo);
      }
      if (Target != global::Generated.BrariVan.RelativeLaunchTarget.Left) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Target);
      }
      if (KeepHostSize != false) {
        // One tag byte plus a one-byte varint for true.
        size += 1 + 1;
      }
      if (RelativePercentage != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(RelativePercentage);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(RelativeLaunchAppRequest other) {
      if (other == null) {
        return;
      }
      if (other.request_ != null) {
        if (request_ == null) {
          request_ = new global::Generated.BrariVan.LaunchAppRequest();
        }
        // A nested message is merged field by field, not replaced.
        Request.MergeFrom(other.Request);
      }
      if (other.RelativeTo.Length != 0) {
        RelativeTo = other.RelativeTo;
      }
      // Default values are skipped when merging, so a merge can never reset Target to Left,
      // KeepHostSize to false or RelativePercentage to 0.
      if (other.Target != global::Generated.BrariVan.RelativeLaunchTarget.Left) {
        Target = other.Target;
      }
      if (other.KeepHostSize != false) {
        KeepHostSize = other.KeepHostSize;
      }
      if (other.RelativePercentage != 0) {
        RelativePercentage = other.RelativePercentage;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the stream or the current length limit, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unrecognized tags are kept, so fields from a newer schema survive a parse and
            // re-serialize round trip.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If field 1 occurs more than once, later occurrences merge into the same instance, as
            // protobuf requires.
            if (request_ == null) {
              request_ = new global::Generated.BrariVan.LaunchAppRequest();
            }
            input.ReadMessage(request_);
            break;
          }
          case 18: {
            RelativeTo = input.ReadString();
            break;
          }
          case 24: {
            // The raw number is cast without validation, so an unknown enum value is kept as an
            // undefined RelativeLaunchTarget.
            target_ = (global::Generated.BrariVan.RelativeLaunchTarget) input.ReadEnum();
            break;
          }
          case 32: {
            KeepHostSize = input.ReadBool();
            break;
          }
          case 40: {
            RelativePercentage = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Contains a method descriptor that is used to create client proxies or server bindings, consts etc.
  /// </summary>
  public static class MagnetoLaunchService {

    /// <summary>
    /// Relative Launch App service id.
    /// </summary>
    public const string Id = "brarivan.MagnetoLaunchService";

    /// <summary>
    /// Relative Launch App method id.
    /// Launch specified application as a host window relative to the caller window.
    /// </summary>
    public const string RelativeLaunchAppMethodId = "RelativeLaunchApp";

    /// <summary>
    /// Launch specified application as a sibling to the caller window.
    /// </summary>
    public const string LaunchAppAsSiblingMethodId = "LaunchAppAsSibling";

    /// <summary>Creates a new <see cref="MagnetoLaunchService.Descriptor" /> instance using the default invocation service alias.</summary>
    public static MagnetoLaunchService.Descriptor CreateDescriptor() {
      return new MagnetoLaunchService.Descriptor();
    }

    /// <summary>Creates a new <see cref="MagnetoLaunchService.Descriptor" /> instance using the provided alias.</summary>
    public static MagnetoLaunchService.Descriptor CreateDescriptor(string alias) {
      return new MagnetoLaunchService.Descriptor(alias);
    }

    /// <summary>
    /// Default descriptor object that is created using the default invocation service alias.
    /// </summary>
    public static readonly MagnetoLaunchService.Descriptor DefaultDescriptor = MagnetoLaunchService.CreateDescriptor();

    /// <summary>
    /// Descriptor object that contains method descriptors.
    /// </summary>
    public sealed class Descriptor {
      /// <summary>
      /// Relative Launch App method descriptor.
      /// </summary>
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.RelativeLaunchAppRequest, global::Generated.BrariVan.LaunchAppResponse> RelativeLaunchAppMethod { get; private set; }

      /// <summary>
      /// Launch App As Sibling method descriptor.
      /// </summary>
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.SiblingLaunchAppRequest, global::Generated.BrariVan.LaunchAppResponse> LaunchAppAsSiblingMethod { get; private set; }

      /// <summary>
      /// Creates a new <see cref="Descriptor" /> instance using default service alias.
      /// </summary>
      public Descriptor() {
        // Without an alias, the method is addressed by service id and method id only.
        RelativeLaunchAppMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.RelativeLaunchAppRequest, global::Generated.BrariVan.LaunchAppResponse>(
            Generated.BrariVan.MagnetoLaunchService.Id,
            global::Generated.BrariVan.MagnetoLaunchService.RelativeLaunchAppMethodId);
        LaunchAppAsSiblingMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.SiblingLaunchAppRequest, global::Generated.BrariVan.LaunchAppResponse>(
            Generated.BrariVan.MagnetoLaunchService.Id,
            global::Generated.BrariVan.MagnetoLaunchService.LaunchAppAsSiblingMethodId);
      }

      /// <summary>
      /// Creates a new <see cref="Descriptor" /> instance using custom service alias.
      /// </summary>
      public Descriptor(string alias) {
        // The alias sits between the service id and the method id, so one service type can be
        // bound more than once under different aliases.
        RelativeLaunchAppMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.RelativeLaunchAppRequest, global::Generated.BrariVan.LaunchAppResponse>(
            Generated.BrariVan.MagnetoLaunchService.Id,
            alias,
            global::Generated.BrariVan.MagnetoLaunchService.RelativeLaunchAppMethodId);
        LaunchAppAsSiblingMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.SiblingLaunchAppRequest, global::Generated.BrariVan.LaunchAppResponse>(
            Generated.BrariVan.MagnetoLaunchService.Id,
            alias,
            global::Generated.BrariVan.MagnetoLaunchService.LaunchAppAsSiblingMethodId);
      }
    }

    /// <summary>
    /// Interface for Launch App As Sibling method implementation.
    /// </summary>
    public interface ILaunchAppAsSiblingImpl {
      System.Threading.Tasks.Task<global::Generated.BrariVan.LaunchAppResponse> LaunchAppAsSibling(global::Generated.BrariVan.SiblingLaunchAppRequest request, Plexus.Interop.MethodCallContext context);
    }

    /// <summary>
    /// Proxy for Launch App As Sibling method.
    /// </summary>
    public interface ILaunchAppAsSiblingProxy {
      Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.LaunchAppResponse> LaunchAppAsSibling(global::Generated.BrariVan.SiblingLaunchAppRequest request);
    }

    /// <summary>
    /// Interface for Relative Launch App method implementation.
    /// </summary>
    public interface IRelativeLaunchAppImpl {
      System.Threading.Tasks.Task<global::Generated.BrariVan.LaunchAppResponse> RelativeLaunchApp(global::Generated.BrariVan.RelativeLaunchAppRequest request, Plexus.Interop.MethodCallContext context);
    }

    /// <summary>
    /// Proxy for Relative Launch App method.
    /// </summary>
    public interface IRelativeLaunchAppProxy {
      Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.LaunchAppResponse> RelativeLaunchApp(global::Generated.BrariVan.RelativeLaunchAppRequest request);
    }
  }

  #endregion
  #region Enums
  // AppLaunchMode and WindowState: one copy builds, in 074's BrariVan.Toolbar.PlexusApi.cs (the same values).

  /// <summary>
  /// Represents a position where to launch another application.
  /// </summary>
  public enum RelativeLaunchTarget {
    /// <summary>
    /// Zero is the default, so requests that omit Target get Left.
    /// </summary>
    [pbr::OriginalName("LEFT")] Left = 0,
    [pbr::OriginalName("TOP")] Top = 1,
    [pbr::OriginalName("RIGHT")] Right = 2,
    [pbr::OriginalName("BOTTOM")] Bottom = 3,
  }

  #endregion

}
#endregion Designer generated code
