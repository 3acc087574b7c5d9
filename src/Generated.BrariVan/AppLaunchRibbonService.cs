/*
 * Defines two protobuf message types that describe where a new-window launch was requested from.
 * It also defines a static service description that names six unary remote calls over those types
 * for Plexus.Interop. NewWindowLaunchContext holds two screen-rectangle positions and a workspace
 * id string, and NewWindowLaunchContextForTab wraps one such context together with a sibling tab
 * string. Each message writes itself with WriteTo, sizes itself with CalculateSize and parses with
 * MergeFrom(CodedInputStream), keeping any unrecognized fields so they survive a read and write
 * round trip. The service Descriptor binds each method id string to its request and response
 * types, either under the service id alone or under the service id plus an alias.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan {

  /// <summary>
  /// Message that pairs a NewWindowLaunchContext with a sibling tab string. An absent context is
  /// null and an absent tab is the empty string, and neither is written to the wire in that state.
  /// </summary>
  public  sealed class NewWindowLaunchContextForTab : pb::IMessage<NewWindowLaunchContextForTab> {
    /// <summary>
    /// Shared parser whose factory creates a fresh empty instance for each parse, so parsing never
    /// reuses an existing message.
    /// </summary>
    private static readonly pb::MessageParser<NewWindowLaunchContextForTab> _parser = new pb::MessageParser<NewWindowLaunchContextForTab>(() => new NewWindowLaunchContextForTab());
    /// <summary>
    /// Holds fields read from the wire whose tags this type does not recognize. It stays null until
    /// the first such field arrives and is written back after the known fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NewWindowLaunchContextForTab> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 2 into the message types of the file's reflection descriptor. That list follows the
      // order in which the schema declares its messages, so this index has to stay aligned with
      // that order.
      get { return global::Generated.BrariVan.AppLaunchRibbonServiceReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    /// <summary>Field number for the "newWindowLaunchContext" field.</summary>
    public const int NewWindowLaunchContextFieldNumber = 1;
    /// <summary>
    /// Null means the field is absent, and WriteTo, CalculateSize and GetHashCode all skip it in
    /// that case.
    /// </summary>
    private global::Generated.BrariVan.NewWindowLaunchContext newWindowLaunchContext_;

    /// <summary>Field number for the "siblingTab" field.</summary>
    public const int SiblingTabFieldNumber = 2;
    /// <summary>
    /// Starts as the empty string rather than null, so the Length checks in the serializers need no
    /// null test, and the setter keeps it non-null.
    /// </summary>
    private string siblingTab_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NewWindowLaunchContextForTab() {
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NewWindowLaunchContextForTab(NewWindowLaunchContextForTab other) : this() {
      // Deep-copies the nested context so edits to the clone do not reach the source. The string
      // is shared, which is harmless because C# strings are immutable.
      NewWindowLaunchContext = other.newWindowLaunchContext_ != null ? other.NewWindowLaunchContext.Clone() : null;
      siblingTab_ = other.siblingTab_;
      // Unknown fields are cloned as well, so the copy keeps the data this type could not
      // interpret.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NewWindowLaunchContextForTab Clone() {
      return new NewWindowLaunchContextForTab(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Generated.BrariVan.NewWindowLaunchContext NewWindowLaunchContext {
      get { return newWindowLaunchContext_; }
      set {
        // Unlike SiblingTab, this setter has no null check, so assigning null clears the nested
        // context.
        newWindowLaunchContext_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SiblingTab {
      get { return siblingTab_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, which keeps the field non-null.
        // Assign the empty string to clear it instead.
        siblingTab_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NewWindowLaunchContextForTab);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NewWindowLaunchContextForTab other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two null contexts as equal and otherwise calls the nested message's
      // Equals, so the comparison is by content rather than by reference.
      if (!object.Equals(NewWindowLaunchContext, other.NewWindowLaunchContext)) return false;
      if (SiblingTab != other.SiblingTab) return false;
      // Unknown fields take part in equality, so two messages with the same known values but
      // different unrecognized data compare unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each present field, while absent fields add nothing. A
      // default instance therefore hashes to 1.
      int hash = 1;
      if (newWindowLaunchContext_ != null) hash ^= NewWindowLaunchContext.GetHashCode();
      if (SiblingTab.Length != 0) hash ^= SiblingTab.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON text intended for diagnostics and logging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (newWindowLaunchContext_ != null) {
        // Tag 10 is (1 << 3) | 2, meaning field 1 with the length-delimited wire type, and the
        // nested message follows with its length prefix.
        output.WriteRawTag(10);
        output.WriteMessage(NewWindowLaunchContext);
      }
      if (SiblingTab.Length != 0) {
        // Tag 18 is (2 << 3) | 2, meaning field 2 length-delimited, followed by the length prefix
        // and the UTF-8 bytes of the string.
        output.WriteRawTag(18);
        output.WriteString(SiblingTab);
      }
      if (_unknownFields != null) {
        // Unknown fields are appended after the known ones, so data this type cannot read still
        // passes through unchanged.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (newWindowLaunchContext_ != null) {
        // Adds one byte for the tag plus the length prefix and body of the nested message. Each
        // tag here is below 128, so it fits in a single varint byte.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(NewWindowLaunchContext);
      }
      if (SiblingTab.Length != 0) {
        // For example, a SiblingTab of "ab" adds 1 tag byte, 1 length byte and 2 UTF-8 bytes, 4
        // bytes in total.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SiblingTab);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NewWindowLaunchContextForTab other) {
      // Merging null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // A present nested context is merged field by field into this one, creating an empty one
      // first if needed, instead of replacing the existing instance.
      if (other.newWindowLaunchContext_ != null) {
        if (newWindowLaunchContext_ == null) {
          newWindowLaunchContext_ = new global::Generated.BrariVan.NewWindowLaunchContext();
        }
        NewWindowLaunchContext.MergeFrom(other.NewWindowLaunchContext);
      }
      // An empty string in other counts as unset and does not overwrite, so merging a SiblingTab
      // of "" into "a" leaves "a".
      if (other.SiblingTab.Length != 0) {
        SiblingTab = other.SiblingTab;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop, and each tag read selects
      // one field to fill.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not matched below is stored as an unknown field instead of failing. This
            // includes a known field number sent with another wire type, since that gives a
            // different tag value.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If field 1 appears more than once, each later occurrence merges into the same
            // instance rather than replacing it.
            if (newWindowLaunchContext_ == null) {
              newWindowLaunchContext_ = new global::Generated.BrariVan.NewWindowLaunchContext();
            }
            input.ReadMessage(newWindowLaunchContext_);
            break;
          }
          case 18: {
            // Repeated occurrences of field 2 overwrite each other, so the last value read wins.
            SiblingTab = input.ReadString();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Message describing the initiator of a launch: the screen rectangles of the initiating window
  /// and control, and the initiating window's workspace id string.
  /// </summary>
  public  sealed class NewWindowLaunchContext : pb::IMessage<NewWindowLaunchContext> {
    private static readonly pb::MessageParser<NewWindowLaunchContext> _parser = new pb::MessageParser<NewWindowLaunchContext>(() => new NewWindowLaunchContext());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NewWindowLaunchContext> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 3 in the same reflection descriptor list that NewWindowLaunchContextForTab indexes
      // at 2.
      get { return global::Generated.BrariVan.AppLaunchRibbonServiceReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    /// <summary>Field number for the "initiatorWindowPosition" field.</summary>
    public const int InitiatorWindowPositionFieldNumber = 1;
    private global::Generated.BrariVan.ScreenRectanglePosition initiatorWindowPosition_;

    /// <summary>Field number for the "initiatorControlPosition" field.</summary>
    public const int InitiatorControlPositionFieldNumber = 2;
    /// <summary>
    /// Independent of the window position, so either, both or neither may be set.
    /// </summary>
    private global::Generated.BrariVan.ScreenRectanglePosition initiatorControlPosition_;

    /// <summary>Field number for the "initiatorWindowWorkspaceId" field.</summary>
    public const int InitiatorWindowWorkspaceIdFieldNumber = 3;
    /// <summary>
    /// The empty string means absent, the same convention SiblingTab uses.
    /// </summary>
    private string initiatorWindowWorkspaceId_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NewWindowLaunchContext() {
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NewWindowLaunchContext(NewWindowLaunchContext other) : this() {
      // Each position is cloned separately, so a copied context shares no mutable rectangle with
      // its source.
      InitiatorWindowPosition = other.initiatorWindowPosition_ != null ? other.InitiatorWindowPosition.Clone() : null;
      InitiatorControlPosition = other.initiatorControlPosition_ != null ? other.InitiatorControlPosition.Clone() : null;
      initiatorWindowWorkspaceId_ = other.initiatorWindowWorkspaceId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NewWindowLaunchContext Clone() {
      return new NewWindowLaunchContext(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Generated.BrariVan.ScreenRectanglePosition InitiatorWindowPosition {
      get { return initiatorWindowPosition_; }
      set {
        initiatorWindowPosition_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Generated.BrariVan.ScreenRectanglePosition InitiatorControlPosition {
      get { return initiatorControlPosition_; }
      set {
        initiatorControlPosition_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string InitiatorWindowWorkspaceId {
      get { return initiatorWindowWorkspaceId_; }
      set {
        // Null is rejected by CheckNotNull, so clear the field with the empty string.
        initiatorWindowWorkspaceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NewWindowLaunchContext);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NewWindowLaunchContext other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are checked in field-number order, and the first difference returns false.
      if (!object.Equals(InitiatorWindowPosition, other.InitiatorWindowPosition)) return false;
      if (!object.Equals(InitiatorControlPosition, other.InitiatorControlPosition)) return false;
      if (InitiatorWindowWorkspaceId != other.InitiatorWindowWorkspaceId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (initiatorWindowPosition_ != null) hash ^= InitiatorWindowPosition.GetHashCode();
      if (initiatorControlPosition_ != null) hash ^= InitiatorControlPosition.GetHashCode();
      if (InitiatorWindowWorkspaceId.Length != 0) hash ^= InitiatorWindowWorkspaceId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (initiatorWindowPosition_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(InitiatorWindowPosition);
      }
      if (initiatorControlPosition_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(InitiatorControlPosition);
      }
      if (InitiatorWindowWorkspaceId.Length != 0) {
        // Tag 26 is (3 << 3) | 2, meaning field 3 carried as a length-delimited string.
        output.WriteRawTag(26);
        output.WriteString(InitiatorWindowWorkspaceId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (initiatorWindowPosition_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(InitiatorWindowPosition);
      }
      if (initiatorControlPosition_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(InitiatorControlPosition);
      }
      if (InitiatorWindowWorkspaceId.Length != 0) {
        // Field 3's tag also takes a single byte, so each present field costs 1 plus its encoded
        // size.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(InitiatorWindowWorkspaceId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NewWindowLaunchContext other) {
      if (other == null) {
        return;
      }
      if (other.initiatorWindowPosition_ != null) {
        if (initiatorWindowPosition_ == null) {
          initiatorWindowPosition_ = new global::Generated.BrariVan.ScreenRectanglePosition();
        }
        // Delegates to ScreenRectanglePosition.MergeFrom on the existing rectangle rather than
        // replacing the reference.
        InitiatorWindowPosition.MergeFrom(other.InitiatorWindowPosition);
      }
      if (other.initiatorControlPosition_ != null) {
        if (initiatorControlPosition_ == null) {
          initiatorControlPosition_ = new global::Generated.BrariVan.ScreenRectanglePosition();
        }
        InitiatorControlPosition.MergeFrom(other.InitiatorControlPosition);
      }
      if (other.InitiatorWindowWorkspaceId.Length != 0) {
        // Only a non-empty workspace id overwrites, so an unset value in other leaves this one
        // unchanged.
        InitiatorWindowWorkspaceId = other.InitiatorWindowWorkspaceId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unmatched tags, including tags from fields added to the schema later, are kept
            // rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (initiatorWindowPosition_ == null) {
              initiatorWindowPosition_ = new global::Generated.BrariVan.ScreenRectanglePosition();
            }
            input.ReadMessage(initiatorWindowPosition_);
            break;
          }
          case 18: {
            // Created lazily, so a stream without tag 18 leaves the control position null.
            if (initiatorControlPosition_ == null) {
              initiatorControlPosition_ = new global::Generated.BrariVan.ScreenRectanglePosition();
            }
            input.ReadMessage(initiatorControlPosition_);
            break;
          }
          case 26: {
            // A workspace id repeated in the stream takes its last value.
            InitiatorWindowWorkspaceId = input.ReadString();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Static description of the remote service. It holds the service id, the method id strings, a
  /// Descriptor that binds them to message types, and paired interfaces for the serving side (Impl)
  /// and the calling side (Proxy) of each method.
  /// </summary>
  public static class AppLaunchRibbonService
  {
    /// <summary>
    /// Service id passed as the first argument to every Method.Unary call in Descriptor, so it
    /// scopes all six methods.
    /// </summary>
    public const string Id = "brarivan.AppLaunchRibbonService";

    /// <summary>
    /// Each method id string is combined with Id in Descriptor to name one unary method.
    /// </summary>
    public const string WaitTillInitializedMethodId = "WaitTillInitialized";

    public const string ShowNewWindowLaunchRibbonMethodId = "ShowNewWindowLaunchRibbon";

    public const string ShowNewWindowLaunchRibbonForTabMethodId = "ShowNewWindowLaunchRibbonForTab";

    public const string InitializeRibbonServiceMethodId = "InitializeRibbonService";

    public const string ShowNewWindowLaunchRibbonHandleMethodId = "ShowNewWindowLaunchRibbonHandle";

    public const string ShowNewWindowLaunchRibbonForTabHandleMethodId = "ShowNewWindowLaunchRibbonForTabHandle";

    /// <summary>
    /// Serving-side contract that takes an Empty request and a MethodCallContext and completes its
    /// Task with an Empty reply.
    /// </summary>
    public interface IWaitTillInitializedImpl
    {
      global::System.Threading.Tasks.Task<global::Google.Protobuf.WellKnownTypes.Empty> WaitTillInitialized(global::Google.Protobuf.WellKnownTypes.Empty request, global::Plexus.Interop.MethodCallContext context);
    }

    /// <summary>
    /// Calling-side contract that sends an Empty request and returns an IUnaryMethodCall for the
    /// Empty response.
    /// </summary>
    public interface IWaitTillInitializedProxy
    {
      global::Plexus.Interop.IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> WaitTillInitialized(global::Google.Protobuf.WellKnownTypes.Empty request);
    }

    /// <summary>
    /// Returns a new Descriptor built under the plain service id.
    /// </summary>
    public static AppLaunchRibbonService.Descriptor CreateDescriptor()
    {
      return new AppLaunchRibbonService.Descriptor();
    }

    /// <summary>
    /// Returns a new Descriptor whose methods are also keyed by the given alias.
    /// </summary>
    public static AppLaunchRibbonService.Descriptor CreateDescriptor(string alias)
    {
      return new AppLaunchRibbonService.Descriptor(alias);
    }

    /// <summary>
    /// Shared, unaliased Descriptor created once during static initialization. Callers that need an
    /// alias use CreateDescriptor(alias) instead.
    /// </summary>
    public static readonly AppLaunchRibbonService.Descriptor DefaultDescriptor = CreateDescriptor();

    /// <summary>
    /// Holds one UnaryMethod per method id, each typed with its request and response messages. The
    /// setters are private, so the bindings cannot change after construction.
    /// </summary>
    public sealed class Descriptor
    {
      public global::Plexus.Interop.UnaryMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::Google.Protobuf.WellKnownTypes.Empty> WaitTillInitializedMethod { get; private set; }

      public global::Plexus.Interop.UnaryMethod<global::Generated.BrariVan.NewWindowLaunchContext, global::Google.Protobuf.WellKnownTypes.Empty> ShowNewWindowLaunchRibbonMethod { get; private set; }

      public global::Plexus.Interop.UnaryMethod<global::Generated.BrariVan.NewWindowLaunchContextForTab, global::Google.Protobuf.WellKnownTypes.Empty> ShowNewWindowLaunchRibbonForTabMethod { get; private set; }

      /// <summary>
      /// Only InitializeRibbonService replies with RibbonServiceInitializationResult. The two
      /// Handle variants reply with WindowHandle, and the other three reply with Empty.
      /// </summary>
      public global::Plexus.Interop.UnaryMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.RibbonServiceInitializationResult> InitializeRibbonServiceMethod { get; private set; }

      public global::Plexus.Interop.UnaryMethod<global::Generated.BrariVan.NewWindowLaunchContext, global::Generated.BrariVan.WindowHandle> ShowNewWindowLaunchRibbonHandleMethod { get; private set; }

      public global::Plexus.Interop.UnaryMethod<global::Generated.BrariVan.NewWindowLaunchContextForTab, global::Generated.BrariVan.WindowHandle> ShowNewWindowLaunchRibbonForTabHandleMethod { get; private set; }

      /// <summary>
      /// Binds every method under Id alone, and each assignment must pair a method id with the
      /// request and response types its Impl and Proxy interfaces use.
      /// </summary>
      public Descriptor()
      {
        WaitTillInitializedMethod = global::Plexus.Interop.Method.Unary<global::Google.Protobuf.WellKnownTypes.Empty, global::Google.Protobuf.WellKnownTypes.Empty>(Id, WaitTillInitializedMethodId);
        ShowNewWindowLaunchRibbonMethod = global::Plexus.Interop.Method.Unary<global::Generated.BrariVan.NewWindowLaunchContext, global::Google.Protobuf.WellKnownTypes.Empty>(Id, ShowNewWindowLaunchRibbonMethodId);
        ShowNewWindowLaunchRibbonForTabMethod = global::Plexus.Interop.Method.Unary<global::Generated.BrariVan.NewWindowLaunchContextForTab, global::Google.Protobuf.WellKnownTypes.Empty>(Id, ShowNewWindowLaunchRibbonForTabMethodId);
        InitializeRibbonServiceMethod = global::Plexus.Interop.Method.Unary<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.RibbonServiceInitializationResult>(Id, InitializeRibbonServiceMethodId);
        ShowNewWindowLaunchRibbonHandleMethod = global::Plexus.Interop.Method.Unary<global::Generated.BrariVan.NewWindowLaunchContext, global::Generated.BrariVan.WindowHandle>(Id, ShowNewWindowLaunchRibbonHandleMethodId);
        ShowNewWindowLaunchRibbonForTabHandleMethod = global::Plexus.Interop.Method.Unary<global::Generated.BrariVan.NewWindowLaunchContextForTab, global::Generated.BrariVan.WindowHandle>(Id, ShowNewWindowLaunchRibbonForTabHandleMethodId);
      }

      /// <summary>
      /// Same bindings as the parameterless constructor, except that alias is passed between the
      /// service id and the method id in each Method.Unary call.
      /// </summary>
      public Descriptor(string alias)
      {
        WaitTillInitializedMethod = global::Plexus.Interop.Method.Unary<global::Google.Protobuf.WellKnownTypes.Empty, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, WaitTillInitializedMethodId);
        ShowNewWindowLaunchRibbonMethod = global::Plexus.Interop.Method.Unary<global::Generated.BrariVan.NewWindowLaunchContext, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, ShowNewWindowLaunchRibbonMethodId);
        ShowNewWindowLaunchRibbonForTabMethod = global::Plexus.Interop.Method.Unary<global::Generated.BrariVan.NewWindowLaunchContextForTab, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, ShowNewWindowLaunchRibbonForTabMethodId);
        InitializeRibbonServiceMethod = global::Plexus.Interop.Method.Unary<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.RibbonServiceInitializationResult>(Id, alias, InitializeRibbonServiceMethodId);
        ShowNewWindowLaunchRibbonHandleMethod = global::Plexus.Interop.Method.Unary<global::Generated.BrariVan.NewWindowLaunchContext, global::Generated.BrariVan.WindowHandle>(Id, alias, ShowNewWindowLaunchRibbonHandleMethodId);
        ShowNewWindowLaunchRibbonForTabHandleMethod = global::Plexus.Interop.Method.Unary<global::Generated.BrariVan.NewWindowLaunchContextForTab, global::Generated.BrariVan.WindowHandle>(Id, alias, ShowNewWindowLaunchRibbonForTabHandleMethodId);
      }
    }

    /// <summary>
    /// Serving side of ShowNewWindowLaunchRibbon, which receives a NewWindowLaunchContext and
    /// answers with Empty.
    /// </summary>
    public interface IShowNewWindowLaunchRibbonImpl
    {
      global::System.Threading.Tasks.Task<global::Google.Protobuf.WellKnownTypes.Empty> ShowNewWindowLaunchRibbon(global::Generated.BrariVan.NewWindowLaunchContext request, global::Plexus.Interop.MethodCallContext context);
    }

    /// <summary>
    /// Calling side of ShowNewWindowLaunchRibbon, which returns a call handle whose result is
    /// Empty.
    /// </summary>
    public interface IShowNewWindowLaunchRibbonProxy
    {
      global::Plexus.Interop.IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> ShowNewWindowLaunchRibbon(global::Generated.BrariVan.NewWindowLaunchContext request);
    }

    /// <summary>
    /// Serving side of the tab variant, which receives the context wrapped with a sibling tab and
    /// answers with Empty.
    /// </summary>
    public interface IShowNewWindowLaunchRibbonForTabImpl
    {
      global::System.Threading.Tasks.Task<global::Google.Protobuf.WellKnownTypes.Empty> ShowNewWindowLaunchRibbonForTab(global::Generated.BrariVan.NewWindowLaunchContextForTab request, global::Plexus.Interop.MethodCallContext context);
    }

    public interface IShowNewWindowLaunchRibbonForTabProxy
    {
      global::Plexus.Interop.IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> ShowNewWindowLaunchRibbonForTab(global::Generated.BrariVan.NewWindowLaunchContextForTab request);
    }

    /// <summary>
    /// Serving side of InitializeRibbonService, which takes Empty and produces a
    /// RibbonServiceInitializationResult.
    /// </summary>
    public interface IInitializeRibbonServiceImpl
    {
      global::System.Threading.Tasks.Task<global::Generated.BrariVan.RibbonServiceInitializationResult> InitializeRibbonService(global::Google.Protobuf.WellKnownTypes.Empty request, global::Plexus.Interop.MethodCallContext context);
    }

    public interface IInitializeRibbonServiceProxy
    {
      global::Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.RibbonServiceInitializationResult> InitializeRibbonService(global::Google.Protobuf.WellKnownTypes.Empty request);
    }

    /// <summary>
    /// Serving side of the Handle variant, which takes the same request as
    /// ShowNewWindowLaunchRibbon but replies with a WindowHandle.
    /// </summary>
    public interface IShowNewWindowLaunchRibbonHandleImpl
    {
      global::System.Threading.Tasks.Task<global::Generated.BrariVan.WindowHandle> ShowNewWindowLaunchRibbonHandle(global::Generated.BrariVan.NewWindowLaunchContext request, global::Plexus.Interop.MethodCallContext context);
    }

    public interface IShowNewWindowLaunchRibbonHandleProxy
    {
      global::Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.WindowHandle> ShowNewWindowLaunchRibbonHandle(global::Generated.BrariVan.NewWindowLaunchContext request);
    }

    /// <summary>
    /// Serving side of the tab Handle variant, which takes a NewWindowLaunchContextForTab and
    /// replies with a WindowHandle.
    /// </summary>
    public interface IShowNewWindowLaunchRibbonForTabHandleImpl
    {
      global::System.Threading.Tasks.Task<global::Generated.BrariVan.WindowHandle> ShowNewWindowLaunchRibbonForTabHandle(global::Generated.BrariVan.NewWindowLaunchContextForTab request, global::Plexus.Interop.MethodCallContext context);
    }

    /// <summary>
    /// Calling side of the tab Handle variant, which returns a call handle whose result is the
    /// WindowHandle.
    /// </summary>
    public interface IShowNewWindowLaunchRibbonForTabHandleProxy
    {
      global::Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.WindowHandle> ShowNewWindowLaunchRibbonForTabHandle(global::Generated.BrariVan.NewWindowLaunchContextForTab request);
    }
  }

}

#endregion Designer generated code
