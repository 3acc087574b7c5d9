/*
 * Defines two protobuf messages and the workspace service contract that uses them. WindowEvent
 * holds a list of window ids and an event type, and it is the item type streamed by
 * GetWindowEventsStream. CloseWindowRequest holds one optional window id and a force flag, and it
 * is the request of CloseWindow. Both messages write through WriteTo and CalculateSize and parse
 * through the static Parser into MergeFrom(CodedInputStream). Fields they do not recognise go into
 * an unknown-field set, so those fields survive a parse and re-serialize round trip.
 * WorkspaceService pairs each remote method's string id with its request and response types in
 * Descriptor, and declares one server-side and one client-side interface per method.
 */
#pragma warning disable 1591
#pragma warning disable 612, 618
#region Designer generated code
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Plexus;
using Plexus.Channels;
using Plexus.Interop;
namespace Generated.BrariVan {
  /// <summary>
  /// Message with a repeated WindowId field (number 1) and an enum field (number 2), streamed to
  /// clients as window events.
  /// </summary>
  public sealed class WindowEvent : IMessage<WindowEvent> {
    /// <summary>
    /// The factory builds an empty instance, and the parser then merges wire data into it through
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly MessageParser<WindowEvent> _parser = new MessageParser<WindowEvent>(() => new WindowEvent());
    /// <summary>
    /// Stays null until an unrecognised field is read or merged in, and every method below checks
    /// for null before using it.
    /// </summary>
    private UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static MessageParser<WindowEvent> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static MessageDescriptor Descriptor {
      // Looks up this message by its position in the shared reflection descriptor's message list,
      // so the index has to match this type's entry there.
      get { return global::Generated.BrariVan.WorkspaceServiceReflection.Descriptor.MessageTypes[20]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    MessageDescriptor IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public WindowEvent() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public WindowEvent(WindowEvent other) : this() {
      // RepeatedField.Clone also clones each message element, so edits to the copy's ids do not
      // reach the source's WindowId objects.
      ids_ = other.ids_.Clone();
      eventType_ = other.eventType_;
      // Copies the unknown-field set as well, so a clone still re-emits fields this type did not
      // understand.
      _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public WindowEvent Clone() {
      return new WindowEvent(this);
    }

    public const int IdsFieldNumber = 1;
    /// <summary>
    /// The tag 10 is (field 1 &lt;&lt; 3) | wire type 2, which is the length-delimited encoding
    /// used for each embedded WindowId.
    /// </summary>
    private static readonly FieldCodec<global::Generated.BrariVan.WindowId> _repeated_ids_codec
        = FieldCodec.ForMessage(10, global::Generated.BrariVan.WindowId.Parser);
    /// <summary>
    /// Readonly, so the list instance never changes, and Ids has no setter; callers edit it in
    /// place with Add, Clear and similar calls.
    /// </summary>
    private readonly RepeatedField<global::Generated.BrariVan.WindowId> ids_ = new RepeatedField<global::Generated.BrariVan.WindowId>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public RepeatedField<global::Generated.BrariVan.WindowId> Ids {
      get { return ids_; }
    }

    public const int EventTypeFieldNumber = 2;
    /// <summary>
    /// Zero is both the default and the "not set" value, so a zero event type is never written and
    /// a message without field 2 reads back as zero.
    /// </summary>
    private global::Generated.BrariVan.WindowEventType eventType_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Generated.BrariVan.WindowEventType EventType {
      get { return eventType_; }
      set {
        eventType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as WindowEvent);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(WindowEvent other) {
      // A null argument (including a non-WindowEvent passed through the object overload) is
      // unequal, and the same reference is equal without comparing fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // RepeatedField equality compares count and then elements in order, so the same ids in a
      // different order make the events unequal.
      if(!ids_.Equals(other.ids_)) return false;
      if (EventType != other.EventType) return false;
      // Unknown fields count toward equality, so two events with identical known fields but
      // different unrecognised data compare unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Each set field is XORed into a seed of 1, which keeps equal messages at equal hashes
      // because Equals compares the same fields.
      int hash = 1;
      hash ^= ids_.GetHashCode();
      // Skips the default so an unset event type adds nothing, the same as a zero value would.
      if (EventType != 0) hash ^= EventType.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON for logs and debuggers, not as a wire format.
      return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(CodedOutputStream output) {
      // Writes each id as its own tag-10 length-delimited record in list order, and an empty list
      // writes nothing.
      ids_.WriteTo(output, _repeated_ids_codec);
      if (EventType != 0) {
        // The tag 16 is (field 2 << 3) | wire type 0, which is a varint holding the enum's integer
        // value.
        output.WriteRawTag(16);
        output.WriteEnum((int) EventType);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Includes a tag byte and a length prefix for every element, so two empty WindowIds cost 2 ×
      // (1 + 1) = 4 bytes.
      size += ids_.CalculateSize(_repeated_ids_codec);
      if (EventType != 0) {
        // One tag byte plus the varint size: an event type of 3 costs 1 + 1 = 2 bytes, and a
        // negative value takes 10 varint bytes, so it costs 11.
        size += 1 + CodedOutputStream.ComputeEnumSize((int) EventType);
      }
      // Unknown fields are counted because WriteTo emits them too, so this size has to match what
      // WriteTo writes.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges another event into this one, following the usual protobuf merge rules.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(WindowEvent other) {
      if (other == null) {
        return;
      }
      // Appends rather than replaces: merging an event with 3 ids into one with 2 leaves 5 ids,
      // and duplicates are kept.
      ids_.Add(other.ids_);
      // A zero event type in the source counts as unset and leaves this value unchanged, so
      // merging cannot reset the field to zero.
      if (other.EventType != 0) {
        EventType = other.EventType;
      }
      _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or the current message limit, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Tags with other field numbers or wire types are kept as unknown fields instead of
            // being dropped or rejected.
            _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Each tag-10 record adds one parsed WindowId, so ids spread across several records
            // build one list in arrival order.
            ids_.AddEntriesFrom(input, _repeated_ids_codec);
            break;
          }
          case 16: {
            // The integer is cast with no range check, so a value the enum does not define is
            // stored as a raw number and written back unchanged.
            EventType = (global::Generated.BrariVan.WindowEventType) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Message with an optional WindowId sub-message (field 1) and a bool (field 2), used as the
  /// CloseWindow request.
  /// </summary>
  public sealed class CloseWindowRequest : IMessage<CloseWindowRequest> {
    private static readonly MessageParser<CloseWindowRequest> _parser = new MessageParser<CloseWindowRequest>(() => new CloseWindowRequest());
    private UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static MessageParser<CloseWindowRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static MessageDescriptor Descriptor {
      get { return global::Generated.BrariVan.WorkspaceServiceReflection.Descriptor.MessageTypes[21]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    MessageDescriptor IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CloseWindowRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CloseWindowRequest(CloseWindowRequest other) : this() {
      // Deep-copies the window id when one is set, so the copy owns its own WindowId, and a
      // missing id stays null.
      WindowId = other.windowId_ != null ? other.WindowId.Clone() : null;
      force_ = other.force_;
      _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CloseWindowRequest Clone() {
      return new CloseWindowRequest(this);
    }

    public const int WindowIdFieldNumber = 1;
    /// <summary>
    /// Null means no window id was set or read, and WriteTo, CalculateSize and the merges all
    /// branch on this.
    /// </summary>
    private global::Generated.BrariVan.WindowId windowId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Generated.BrariVan.WindowId WindowId {
      get { return windowId_; }
      set {
        windowId_ = value;
      }
    }

    public const int ForceFieldNumber = 2;
    /// <summary>
    /// False is both the default and the "not set" value, so a false flag is never written to the
    /// wire.
    /// </summary>
    private bool force_ = false;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Force {
      get { return force_; }
      set {
        force_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as CloseWindowRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CloseWindowRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two null ids as equal and a null and a non-null id as unequal before
      // calling WindowId's own Equals.
      if (!object.Equals(WindowId, other.WindowId)) return false;
      if (Force != other.Force) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // The id is hashed only when present, which matches Equals treating a missing id as a
      // distinct state.
      if (windowId_ != null) hash ^= WindowId.GetHashCode();
      if (Force != false) hash ^= Force.GetHashCode();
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
    public void WriteTo(CodedOutputStream output) {
      if (windowId_ != null) {
        // The tag 10 marks field 1 as length-delimited, and WriteMessage then writes the
        // sub-message's length followed by its bytes.
        output.WriteRawTag(10);
        output.WriteMessage(WindowId);
      }
      if (Force != false) {
        // The tag 16 marks field 2 as a varint, and a true bool is written as the single byte 1.
        output.WriteRawTag(16);
        output.WriteBool(Force);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (windowId_ != null) {
        // ComputeMessageSize includes the length prefix, so an empty WindowId costs 1 tag byte + 1
        // length byte + 0 payload bytes = 2 bytes.
        size += 1 + CodedOutputStream.ComputeMessageSize(WindowId);
      }
      if (Force != false) {
        // One tag byte plus one value byte, because a true bool always encodes as a single varint
        // byte.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CloseWindowRequest other) {
      if (other == null) {
        return;
      }
      // A present source id is merged field by field into this id instead of replacing it, and an
      // empty id is created first when none exists.
      if (other.windowId_ != null) {
        if (windowId_ == null) {
          windowId_ = new global::Generated.BrariVan.WindowId();
        }
        WindowId.MergeFrom(other.WindowId);
      }
      // Only a true source flag is copied, so merging can set Force but never clear it.
      if (other.Force != false) {
        Force = other.Force;
      }
      _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Parses into the existing id when there is one, so repeated field-1 records in one
            // input merge into a single WindowId.
            if (windowId_ == null) {
              windowId_ = new global::Generated.BrariVan.WindowId();
            }
            input.ReadMessage(windowId_);
            break;
          }
          case 16: {
            // With several field-2 records the last one read wins, unlike
            // MergeFrom(CloseWindowRequest), which cannot turn true back into false.
            Force = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Description of WorkspaceService ProtoBuf Service
  /// </summary>
  public static class WorkspaceService {
    /// <summary>
    /// Service id that every Descriptor pairs with each method id below when it builds the method
    /// definitions.
    /// </summary>
    public const string Id = "brarivan.WorkspaceService";
    /// <summary>
    /// Method ids are the plain string names paired with Id, so renaming one here changes which
    /// remote method the matching definition addresses.
    /// </summary>
    public const string OpenWorkspaceMethodId = "OpenWorkspace";
    public const string GetWorkspaceStatusMethodId = "GetWorkspaceStatus";
    public const string GetWorkspaceStatusStreamMethodId = "GetWorkspaceStatusStream";
    public const string GetDesktopLayoutStreamMethodId = "GetDesktopLayoutStream";
    public const string AddWindowsMethodId = "AddWindows";
    public const string GetPerWindowLayoutMethodId = "GetPerWindowLayout";
    public const string GetPerWindowLayoutStreamMethodId = "GetPerWindowLayoutStream";
    public const string GetWindowEventsStreamMethodId = "GetWindowEventsStream";
    public const string BringWorkspaceToFrontMethodId = "BringWorkspaceToFront";
    public const string ActivateWindowMethodId = "ActivateWindow";
    public const string SaveWorkspaceMethodId = "SaveWorkspace";
    public const string PinWindowMethodId = "PinWindow";
    public const string UnpinWindowMethodId = "UnpinWindow";
    public const string ChangeWindowPinnedOrderMethodId = "ChangeWindowPinnedOrder";
    public const string DeleteWindowMethodId = "DeleteWindow";
    public const string ForceDeleteWindowsMethodId = "ForceDeleteWindows";
    public const string SaveWindowsMethodId = "SaveWindows";
    public const string CloseWindowMethodId = "CloseWindow";
    
    /// <summary>
    /// Builds a descriptor with no alias, giving the same result as DefaultDescriptor but as a new
    /// instance.
    /// </summary>
    public static Descriptor CreateDescriptor() {
      return new Descriptor();
    }
    
    /// <summary>
    /// Builds a descriptor whose method definitions are all created with the given alias passed
    /// through as an extra argument.
    /// </summary>
    public static Descriptor CreateDescriptor(string alias) {
      return new Descriptor(alias);
    }
    
    /// <summary>
    /// Shared alias-free descriptor, built once when the static class is initialised.
    /// </summary>
    public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    
    /// <summary>
    /// Holds one typed method definition per service method, and each definition fixes the request
    /// and response message types for that method id.
    /// </summary>
    public sealed class Descriptor {
      /// <summary>
      /// Private setters mean only the two constructors assign these definitions, so they stay
      /// fixed after construction.
      /// </summary>
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.OpenWorkspaceRequest, global::Google.Protobuf.WellKnownTypes.Empty> OpenWorkspaceMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.WorkspaceId, global::Generated.BrariVan.WorkspaceStatusResponse> GetWorkspaceStatusMethod { get; private set; }
      /// <summary>
      /// Server-streaming definitions take one request and declare a stream of response messages,
      /// unlike the Unary definitions, which declare a single response.
      /// </summary>
      public Plexus.Interop.ServerStreamingMethod<global::Generated.BrariVan.WorkspaceId, global::Generated.BrariVan.WorkspaceStatusResponse> GetWorkspaceStatusStreamMethod { get; private set; }
      public Plexus.Interop.ServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.DesktopLayoutResponse> GetDesktopLayoutStreamMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.AddWindowsRequest, global::Generated.BrariVan.AddWindowsResponse> AddWindowsMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.PerWindowLayoutRequest, global::Generated.BrariVan.PerWindowLayoutResponse> GetPerWindowLayoutMethod { get; private set; }
      public Plexus.Interop.ServerStreamingMethod<global::Generated.BrariVan.PerWindowLayoutRequest, global::Generated.BrariVan.PerWindowLayoutResponse> GetPerWindowLayoutStreamMethod { get; private set; }
      public Plexus.Interop.ServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.WindowEvent> GetWindowEventsStreamMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.WorkspaceId, global::Google.Protobuf.WellKnownTypes.Empty> BringWorkspaceToFrontMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty> ActivateWindowMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.WorkspaceId, global::Google.Protobuf.WellKnownTypes.Empty> SaveWorkspaceMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty> PinWindowMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty> UnpinWindowMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.ChangePinnedOrderRequest, global::Google.Protobuf.WellKnownTypes.Empty> ChangeWindowPinnedOrderMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty> DeleteWindowMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.WindowIds, global::Google.Protobuf.WellKnownTypes.Empty> ForceDeleteWindowsMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.WindowIds, global::Generated.BrariVan.WindowIds> SaveWindowsMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.CloseWindowRequest, global::Google.Protobuf.WellKnownTypes.Empty> CloseWindowMethod { get; private set; }
      
      /// <summary>
      /// Creates each definition from the service id and method id alone, covering all eighteen
      /// methods declared above.
      /// </summary>
      public Descriptor() {
        OpenWorkspaceMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.OpenWorkspaceRequest, global::Google.Protobuf.WellKnownTypes.Empty>(Id, OpenWorkspaceMethodId);
        GetWorkspaceStatusMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WorkspaceId, global::Generated.BrariVan.WorkspaceStatusResponse>(Id, GetWorkspaceStatusMethodId);
        GetWorkspaceStatusStreamMethod = Plexus.Interop.Method.ServerStreaming<global::Generated.BrariVan.WorkspaceId, global::Generated.BrariVan.WorkspaceStatusResponse>(Id, GetWorkspaceStatusStreamMethodId);
        GetDesktopLayoutStreamMethod = Plexus.Interop.Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.DesktopLayoutResponse>(Id, GetDesktopLayoutStreamMethodId);
        AddWindowsMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.AddWindowsRequest, global::Generated.BrariVan.AddWindowsResponse>(Id, AddWindowsMethodId);
        GetPerWindowLayoutMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.PerWindowLayoutRequest, global::Generated.BrariVan.PerWindowLayoutResponse>(Id, GetPerWindowLayoutMethodId);
        GetPerWindowLayoutStreamMethod = Plexus.Interop.Method.ServerStreaming<global::Generated.BrariVan.PerWindowLayoutRequest, global::Generated.BrariVan.PerWindowLayoutResponse>(Id, GetPerWindowLayoutStreamMethodId);
        GetWindowEventsStreamMethod = Plexus.Interop.Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.WindowEvent>(Id, GetWindowEventsStreamMethodId);
        BringWorkspaceToFrontMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WorkspaceId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, BringWorkspaceToFrontMethodId);
        ActivateWindowMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, ActivateWindowMethodId);
        SaveWorkspaceMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WorkspaceId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, SaveWorkspaceMethodId);
        PinWindowMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, PinWindowMethodId);
        UnpinWindowMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, UnpinWindowMethodId);
        ChangeWindowPinnedOrderMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.ChangePinnedOrderRequest, global::Google.Protobuf.WellKnownTypes.Empty>(Id, ChangeWindowPinnedOrderMethodId);
        DeleteWindowMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, DeleteWindowMethodId);
        ForceDeleteWindowsMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowIds, global::Google.Protobuf.WellKnownTypes.Empty>(Id, ForceDeleteWindowsMethodId);
        SaveWindowsMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowIds, global::Generated.BrariVan.WindowIds>(Id, SaveWindowsMethodId);
        CloseWindowMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.CloseWindowRequest, global::Google.Protobuf.WellKnownTypes.Empty>(Id, CloseWindowMethodId);
      }
      
      /// <summary>
      /// Same assignments as the alias-free constructor, except that alias goes between the service
      /// id and the method id in every call.
      /// </summary>
      public Descriptor(string alias) {
        OpenWorkspaceMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.OpenWorkspaceRequest, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, OpenWorkspaceMethodId);
        GetWorkspaceStatusMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WorkspaceId, global::Generated.BrariVan.WorkspaceStatusResponse>(Id, alias, GetWorkspaceStatusMethodId);
        GetWorkspaceStatusStreamMethod = Plexus.Interop.Method.ServerStreaming<global::Generated.BrariVan.WorkspaceId, global::Generated.BrariVan.WorkspaceStatusResponse>(Id, alias, GetWorkspaceStatusStreamMethodId);
        GetDesktopLayoutStreamMethod = Plexus.Interop.Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.DesktopLayoutResponse>(Id, alias, GetDesktopLayoutStreamMethodId);
        AddWindowsMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.AddWindowsRequest, global::Generated.BrariVan.AddWindowsResponse>(Id, alias, AddWindowsMethodId);
        GetPerWindowLayoutMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.PerWindowLayoutRequest, global::Generated.BrariVan.PerWindowLayoutResponse>(Id, alias, GetPerWindowLayoutMethodId);
        GetPerWindowLayoutStreamMethod = Plexus.Interop.Method.ServerStreaming<global::Generated.BrariVan.PerWindowLayoutRequest, global::Generated.BrariVan.PerWindowLayoutResponse>(Id, alias, GetPerWindowLayoutStreamMethodId);
        GetWindowEventsStreamMethod = Plexus.Interop.Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.WindowEvent>(Id, alias, GetWindowEventsStreamMethodId);
        BringWorkspaceToFrontMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WorkspaceId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, BringWorkspaceToFrontMethodId);
        ActivateWindowMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, ActivateWindowMethodId);
        SaveWorkspaceMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WorkspaceId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, SaveWorkspaceMethodId);
        PinWindowMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, PinWindowMethodId);
        UnpinWindowMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, UnpinWindowMethodId);
        ChangeWindowPinnedOrderMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.ChangePinnedOrderRequest, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, ChangeWindowPinnedOrderMethodId);
        DeleteWindowMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowId, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, DeleteWindowMethodId);
        ForceDeleteWindowsMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowIds, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, ForceDeleteWindowsMethodId);
        SaveWindowsMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.WindowIds, global::Generated.BrariVan.WindowIds>(Id, alias, SaveWindowsMethodId);
        CloseWindowMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.CloseWindowRequest, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, CloseWindowMethodId);
      }
    }
    
    /// <summary>
    /// Server-side contract for OpenWorkspace. Each method has its own single-method interface, so
    /// a class can implement any subset of the service.
    /// </summary>
    public interface IOpenWorkspaceImpl {
      Task<global::Google.Protobuf.WellKnownTypes.Empty> OpenWorkspace(global::Generated.BrariVan.OpenWorkspaceRequest request, MethodCallContext context);
    }
    public interface IGetWorkspaceStatusImpl {
      /// <summary>
      /// Unary handlers return a task that carries the single response message, and every handler
      /// also receives the call's MethodCallContext.
      /// </summary>
      Task<global::Generated.BrariVan.WorkspaceStatusResponse> GetWorkspaceStatus(global::Generated.BrariVan.WorkspaceId request, MethodCallContext context);
    }
    public interface IGetWorkspaceStatusStreamImpl {
      /// <summary>
      /// Streaming handlers get a writable channel for responses and return a plain Task, because
      /// results go out through the channel instead of the return value.
      /// </summary>
      Task GetWorkspaceStatusStream(global::Generated.BrariVan.WorkspaceId request, IWritableChannel<global::Generated.BrariVan.WorkspaceStatusResponse> responseStream, MethodCallContext context);
    }
    public interface IGetDesktopLayoutStreamImpl {
      Task GetDesktopLayoutStream(Google.Protobuf.WellKnownTypes.Empty request, IWritableChannel<global::Generated.BrariVan.DesktopLayoutResponse> responseStream, MethodCallContext context);
    }
    public interface IAddWindowsImpl {
      Task<global::Generated.BrariVan.AddWindowsResponse> AddWindows(global::Generated.BrariVan.AddWindowsRequest request, MethodCallContext context);
    }
    public interface IGetPerWindowLayoutImpl {
      Task<global::Generated.BrariVan.PerWindowLayoutResponse> GetPerWindowLayout(global::Generated.BrariVan.PerWindowLayoutRequest request, MethodCallContext context);
    }
    public interface IGetPerWindowLayoutStreamImpl {
      Task GetPerWindowLayoutStream(global::Generated.BrariVan.PerWindowLayoutRequest request, IWritableChannel<global::Generated.BrariVan.PerWindowLayoutResponse> responseStream, MethodCallContext context);
    }
    public interface IGetWindowEventsStreamImpl {
      /// <summary>
      /// Handler for the window event stream: it takes an Empty request and pushes WindowEvent
      /// messages into the channel.
      /// </summary>
      Task GetWindowEventsStream(Google.Protobuf.WellKnownTypes.Empty request, IWritableChannel<global::Generated.BrariVan.WindowEvent> responseStream, MethodCallContext context);
    }
    public interface IBringWorkspaceToFrontImpl {
      Task<global::Google.Protobuf.WellKnownTypes.Empty> BringWorkspaceToFront(global::Generated.BrariVan.WorkspaceId request, MethodCallContext context);
    }
    public interface IActivateWindowImpl {
      Task<global::Google.Protobuf.WellKnownTypes.Empty> ActivateWindow(global::Generated.BrariVan.WindowId request, MethodCallContext context);
    }
    public interface ISaveWorkspaceImpl {
      Task<global::Google.Protobuf.WellKnownTypes.Empty> SaveWorkspace(global::Generated.BrariVan.WorkspaceId request, MethodCallContext context);
    }
    public interface IPinWindowImpl {
      Task<global::Google.Protobuf.WellKnownTypes.Empty> PinWindow(global::Generated.BrariVan.WindowId request, MethodCallContext context);
    }
    public interface IUnpinWindowImpl {
      Task<global::Google.Protobuf.WellKnownTypes.Empty> UnpinWindow(global::Generated.BrariVan.WindowId request, MethodCallContext context);
    }
    public interface IChangeWindowPinnedOrderImpl {
      Task<global::Google.Protobuf.WellKnownTypes.Empty> ChangeWindowPinnedOrder(global::Generated.BrariVan.ChangePinnedOrderRequest request, MethodCallContext context);
    }
    public interface IDeleteWindowImpl {
      Task<global::Google.Protobuf.WellKnownTypes.Empty> DeleteWindow(global::Generated.BrariVan.WindowId request, MethodCallContext context);
    }
    public interface IForceDeleteWindowsImpl {
      Task<global::Google.Protobuf.WellKnownTypes.Empty> ForceDeleteWindows(global::Generated.BrariVan.WindowIds request, MethodCallContext context);
    }
    public interface ISaveWindowsImpl {
      /// <summary>
      /// Unlike the other window-list methods, this handler returns a WindowIds message instead of
      /// Empty.
      /// </summary>
      Task<global::Generated.BrariVan.WindowIds> SaveWindows(global::Generated.BrariVan.WindowIds request, MethodCallContext context);
    }
    public interface ICloseWindowImpl {
      /// <summary>
      /// Handler for CloseWindow, which receives the window id and Force flag defined in
      /// CloseWindowRequest above.
      /// </summary>
      Task<global::Google.Protobuf.WellKnownTypes.Empty> CloseWindow(global::Generated.BrariVan.CloseWindowRequest request, MethodCallContext context);
    }
    /// <summary>
    /// Client-side counterpart of IOpenWorkspaceImpl, where the caller passes only the request and
    /// gets back a call object instead of a task.
    /// </summary>
    public interface IOpenWorkspaceProxy {
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> OpenWorkspace(global::Generated.BrariVan.OpenWorkspaceRequest request);
    }
    public interface IGetWorkspaceStatusProxy {
      IUnaryMethodCall<global::Generated.BrariVan.WorkspaceStatusResponse> GetWorkspaceStatus(global::Generated.BrariVan.WorkspaceId request);
    }
    public interface IGetWorkspaceStatusStreamProxy {
      /// <summary>
      /// Streaming proxies return an IServerStreamingMethodCall typed by the response message,
      /// which stands for the incoming stream of responses.
      /// </summary>
      IServerStreamingMethodCall<global::Generated.BrariVan.WorkspaceStatusResponse> GetWorkspaceStatusStream(global::Generated.BrariVan.WorkspaceId request);
    }
    public interface IGetDesktopLayoutStreamProxy {
      IServerStreamingMethodCall<global::Generated.BrariVan.DesktopLayoutResponse> GetDesktopLayoutStream(Google.Protobuf.WellKnownTypes.Empty request);
    }
    public interface IAddWindowsProxy {
      IUnaryMethodCall<global::Generated.BrariVan.AddWindowsResponse> AddWindows(global::Generated.BrariVan.AddWindowsRequest request);
    }
    public interface IGetPerWindowLayoutProxy {
      IUnaryMethodCall<global::Generated.BrariVan.PerWindowLayoutResponse> GetPerWindowLayout(global::Generated.BrariVan.PerWindowLayoutRequest request);
    }
    public interface IGetPerWindowLayoutStreamProxy {
      IServerStreamingMethodCall<global::Generated.BrariVan.PerWindowLayoutResponse> GetPerWindowLayoutStream(global::Generated.BrariVan.PerWindowLayoutRequest request);
    }
    public interface IGetWindowEventsStreamProxy {
      /// <summary>
      /// Client entry point for window events, typed to deliver WindowEvent messages, with an Empty
      /// request.
      /// </summary>
      IServerStreamingMethodCall<global::Generated.BrariVan.WindowEvent> GetWindowEventsStream(Google.Protobuf.WellKnownTypes.Empty request);
    }
    public interface IBringWorkspaceToFrontProxy {
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> BringWorkspaceToFront(global::Generated.BrariVan.WorkspaceId request);
    }
    public interface IActivateWindowProxy {
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> ActivateWindow(global::Generated.BrariVan.WindowId request);
    }
    public interface ISaveWorkspaceProxy {
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> SaveWorkspace(global::Generated.BrariVan.WorkspaceId request);
    }
    public interface IPinWindowProxy {
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> PinWindow(global::Generated.BrariVan.WindowId request);
    }
    public interface IUnpinWindowProxy {
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> UnpinWindow(global::Generated.BrariVan.WindowId request);
    }
    public interface IChangeWindowPinnedOrderProxy {
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> ChangeWindowPinnedOrder(global::Generated.BrariVan.ChangePinnedOrderRequest request);
    }
    public interface IDeleteWindowProxy {
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> DeleteWindow(global::Generated.BrariVan.WindowId request);
    }
    public interface IForceDeleteWindowsProxy {
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> ForceDeleteWindows(global::Generated.BrariVan.WindowIds request);
    }
    public interface ISaveWindowsProxy {
      /// <summary>
      /// Typed to return WindowIds, the same response type used by ISaveWindowsImpl.
      /// </summary>
      IUnaryMethodCall<global::Generated.BrariVan.WindowIds> SaveWindows(global::Generated.BrariVan.WindowIds request);
    }
    public interface ICloseWindowProxy {
      /// <summary>
      /// Client call for CloseWindow, taking a CloseWindowRequest so callers can set both the
      /// target window id and the Force flag.
      /// </summary>
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> CloseWindow(global::Generated.BrariVan.CloseWindowRequest request);
    }
  }
}
#endregion
#pragma warning restore 1591
