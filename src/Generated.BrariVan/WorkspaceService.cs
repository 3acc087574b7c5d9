/*
 * Defines three protobuf message types that describe a window's stored state. StorableWindow pairs
 * two OptionalWindowInfo values, one named running and one named saved. OptionalWindowInfo wraps a
 * WindowInfo in a single-case oneof. WindowInfo carries the window's id, size, position, state
 * flags, title, timestamps and pin data. Each type writes itself with CalculateSize and WriteTo,
 * reads with MergeFrom(CodedInputStream), combines with MergeFrom(other), and supports deep Clone
 * and value equality. Tags it does not recognize while parsing are kept and written back out, so a
 * parse-then-write round trip keeps fields this code does not know.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan {

  #region Messages
  /// <summary>
  /// Holds two optional sub-messages. A null reference means the field is absent: it is not written
  /// and contributes nothing to size or hash.
  /// </summary>
  public sealed class StorableWindow : pb::IMessage<StorableWindow> {
    /// <summary>
    /// Null until the first unrecognized tag is parsed. It is written after the known fields, so
    /// unknown data survives a round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// Protobuf field numbers. The wire tag is the field number shifted left by three, OR'd with
    /// the wire type, which gives the literal tags used in WriteTo and MergeFrom.
    /// </summary>
    public const int RunningFieldNumber = 1;
    private global::Generated.BrariVan.OptionalWindowInfo running_;
    public const int SavedFieldNumber = 2;
    private global::Generated.BrariVan.OptionalWindowInfo saved_;

    public static pb::MessageParser<StorableWindow> Parser { get { return _parser; } }
    /// <summary>
    /// Shared parser whose factory makes an empty instance that parsing then fills through
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<StorableWindow> _parser = new pb::MessageParser<StorableWindow>(() => new StorableWindow());
    
    public static pbr::MessageDescriptor Descriptor {
      // Looks up this type by its position (10) in the reflection descriptor's message list, so
      // the index must match the type's order in that list.
      get { return global::Generated.BrariVan.WorkspaceServiceReflection.Descriptor.MessageTypes[10]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    public StorableWindow() {
    }

    /// <summary>
    /// Deep copy: each present sub-message is cloned, so later edits to the copy do not reach the
    /// source. Absent sub-messages stay null.
    /// </summary>
    public StorableWindow(StorableWindow other) : this() {
      Running = other.running_ != null ? other.Running.Clone() : null;
      Saved = other.saved_ != null ? other.Saved.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public StorableWindow Clone() {
      return new StorableWindow(this);
    }

    /// <summary>
    /// The setter does no null check, so assigning null clears the field.
    /// </summary>
    public global::Generated.BrariVan.OptionalWindowInfo Running {
      get { return running_; }
      set {
        running_ = value;
      }
    }

    public global::Generated.BrariVan.OptionalWindowInfo Saved {
      get { return saved_; }
      set {
        saved_ = value;
      }
    }


    public override bool Equals(object other) {
      return Equals(other as StorableWindow);
    }

    /// <summary>
    /// Null compares unequal and the same reference compares equal. Otherwise each sub-message is
    /// compared by value through static object.Equals, which also treats two nulls as equal.
    /// Unknown fields must match too.
    /// </summary>
    public bool Equals(StorableWindow other) {
      if (other == null) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Running, other.Running)) return false;
      if (!object.Equals(Saved, other.Saved)) return false;
      return object.Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each present field. Absent fields add nothing, so two
    /// equal messages produce equal hashes.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      if (running_ != null) hash ^= Running.GetHashCode();
      if (saved_ != null) hash ^= Saved.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Tag 10 is field 1 with wire type 2 (1&lt;&lt;3 | 2), and tag 18 is field 2 with wire type 2
    /// (2&lt;&lt;3 | 2). WriteMessage writes a length prefix and then the sub-message body.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (running_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Running);
      }
      if (saved_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Saved);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Must count exactly the bytes WriteTo emits. Each present field costs one tag byte, because
    /// field numbers below 16 fit in one byte. ComputeMessageSize adds the length prefix and the
    /// body.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (running_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Running);
      }
      if (saved_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Saved);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Present fields in other are merged recursively into this instance's sub-messages, creating
    /// empty targets first. Fields absent in other leave this instance untouched, so nothing is
    /// cleared by a merge.
    /// </summary>
    public void MergeFrom(StorableWindow other) {
      if (other == null) {
        return;
      }
      if (other.running_ != null) {
        if (running_ == null) {
          running_ = new global::Generated.BrariVan.OptionalWindowInfo();
        }
        Running.MergeFrom(other.Running);
      }
      if (other.saved_ != null) {
        if (saved_ == null) {
          saved_ = new global::Generated.BrariVan.OptionalWindowInfo();
        }
        Saved.MergeFrom(other.Saved);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of input. If tag 10 or 18 appears more than
    /// once, each occurrence merges into the same instance instead of replacing it.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not matched below lands here. That includes a known field number arriving
            // with a different wire type, which is kept as unknown data.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (running_ == null) {
              running_ = new global::Generated.BrariVan.OptionalWindowInfo();
            }
            input.ReadMessage(running_);
            break;
          }
          case 18: {
            if (saved_ == null) {
              saved_ = new global::Generated.BrariVan.OptionalWindowInfo();
            }
            input.ReadMessage(saved_);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// The oneof lets "no info" (case None) differ from an info message whose fields are all
  /// defaults. An empty WindowInfo in case Info is still written, as tag 10 plus a zero length, two
  /// bytes in total.
  /// </summary>
  public sealed class OptionalWindowInfo : pb::IMessage<OptionalWindowInfo> {
    private pb::UnknownFieldSet _unknownFields;

    public const int InfoFieldNumber = 1;
    public static pb::MessageParser<OptionalWindowInfo> Parser { get { return _parser; } }
    private static readonly pb::MessageParser<OptionalWindowInfo> _parser = new pb::MessageParser<OptionalWindowInfo>(() => new OptionalWindowInfo());
    
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Generated.BrariVan.WorkspaceServiceReflection.Descriptor.MessageTypes[11]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    public OptionalWindowInfo() {
    }

    /// <summary>
    /// Clones Info only when the case is Info; otherwise the copy keeps case None. Unknown fields
    /// are copied too.
    /// </summary>
    public OptionalWindowInfo(OptionalWindowInfo other) : this() {
      switch (other.WindowCase) {
        case WindowOneofCase.Info:
          Info = other.Info.Clone();
          break;
      }
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public OptionalWindowInfo Clone() {
      return new OptionalWindowInfo(this);
    }

    /// <summary>
    /// The getter yields null unless the case is Info. Setting null switches the case to None, and
    /// setting any instance switches it to Info.
    /// </summary>
    public global::Generated.BrariVan.WindowInfo Info {
      get { return windowCase_ == WindowOneofCase.Info ? (global::Generated.BrariVan.WindowInfo) window_ : null; }
      set {
        window_ = value;
        windowCase_ = value == null ? WindowOneofCase.None : WindowOneofCase.Info;
      }
    }

    /// <summary>
    /// Holds the current oneof value as object. windowCase_ says what type it has, and both fields
    /// must be changed together.
    /// </summary>
    private object window_;
    /// <summary>Enum of possible cases for the "Window" oneof.</summary>
    public enum WindowOneofCase {
      None = 0,
      Info = 1,
    }
    private WindowOneofCase windowCase_ = WindowOneofCase.None;
    public WindowOneofCase WindowCase {
      get { return windowCase_; }
    }

    /// <summary>
    /// Resets the case and the stored value together, so Info reads as null afterwards.
    /// </summary>
    public void ClearWindow() {
      windowCase_ = WindowOneofCase.None;
      window_ = null;
    }

    public override bool Equals(object other) {
      return Equals(other as OptionalWindowInfo);
    }

    /// <summary>
    /// Info reads as null in case None, so the separate case comparison is what tells the two
    /// states apart.
    /// </summary>
    public bool Equals(OptionalWindowInfo other) {
      if (other == null) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Info, other.Info)) return false;
      if (WindowCase != other.WindowCase) return false;
      return object.Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// The case's numeric value is XORed in as well: None adds 0 and Info adds 1.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      if (windowCase_ == WindowOneofCase.Info) hash ^= Info.GetHashCode();
      hash ^= (int) windowCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes Info whenever the case is Info, whatever its contents, instead of checking for null.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (windowCase_ == WindowOneofCase.Info) {
        output.WriteRawTag(10);
        output.WriteMessage(Info);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      if (windowCase_ == WindowOneofCase.Info) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Info);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// If other holds Info, it is merged into this instance's Info, creating an empty one first. If
    /// other is None, this instance's value and case are kept.
    /// </summary>
    public void MergeFrom(OptionalWindowInfo other) {
      if (other == null) {
        return;
      }
      switch (other.WindowCase) {
        case WindowOneofCase.Info:
          if (Info == null) {
            Info = new global::Generated.BrariVan.WindowInfo();
          }
          Info.MergeFrom(other.Info);
          break;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// For tag 10, a fresh WindowInfo is seeded with the current Info when one is set, the stream
    /// data is read into it, and it is then assigned. Repeated occurrences therefore merge, and the
    /// assignment sets the case to Info.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            global::Generated.BrariVan.WindowInfo subBuilder = new global::Generated.BrariVan.WindowInfo();
            if (windowCase_ == WindowOneofCase.Info) {
              subBuilder.MergeFrom(Info);
            }
            input.ReadMessage(subBuilder);
            Info = subBuilder;
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Scalar fields use defaults (false, Normal, empty title) that are never written, and message
  /// fields are null when absent. Equals, GetHashCode, WriteTo, CalculateSize and MergeFrom all
  /// apply the same "non-default" tests field by field, and they must stay in step.
  /// </summary>
  public sealed class WindowInfo : pb::IMessage<WindowInfo> {
    private pb::UnknownFieldSet _unknownFields;

    public const int WindowIdFieldNumber = 1;
    private global::Generated.BrariVan.WindowId windowId_;
    public const int SizeFieldNumber = 2;
    private global::Generated.BrariVan.Size size_;
    public const int WindowPositionFieldNumber = 3;
    private global::Generated.BrariVan.OptionalScreenRectanglePosition windowPosition_;
    public const int IsChangedFieldNumber = 4;
    private bool isChanged_;
    public const int WindowStateFieldNumber = 5;
    /// <summary>
    /// Normal is treated as this field's default: it is skipped when writing and hashing, and never
    /// copied by MergeFrom(other).
    /// </summary>
    private global::Generated.BrariVan.WindowState windowState_ = global::Generated.BrariVan.WindowState.Normal;
    public const int IsActiveFieldNumber = 6;
    private bool isActive_;
    public const int AreaFieldNumber = 7;
    private global::Generated.BrariVan.Area area_;
    public const int TitleFieldNumber = 8;
    /// <summary>
    /// Starts empty and can never become null because the setter rejects null. This is what lets
    /// the Title.Length checks below run without a null guard.
    /// </summary>
    private string title_ = "";
    public const int IsTitleOverridenFieldNumber = 9;
    private bool isTitleOverriden_;
    public const int IsUnloadedFieldNumber = 10;
    private bool isUnloaded_;
    public const int UnloadedOnFieldNumber = 11;
    private global::Generated.BrariVan.OptionalTimestamp unloadedOn_;
    public const int OpenedOnFieldNumber = 12;
    private global::Generated.BrariVan.OptionalTimestamp openedOn_;
    public const int PinnedFieldNumber = 13;
    private global::Generated.BrariVan.Pinned pinned_;
    public const int UpdatedOnFieldNumber = 14;
    private global::Generated.BrariVan.OptionalTimestamp updatedOn_;
    public const int IsTopmostFieldNumber = 15;
    private bool isTopmost_;

    public static pb::MessageParser<WindowInfo> Parser { get { return _parser; } }
    private static readonly pb::MessageParser<WindowInfo> _parser = new pb::MessageParser<WindowInfo>(() => new WindowInfo());
    
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Generated.BrariVan.WorkspaceServiceReflection.Descriptor.MessageTypes[12]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    public WindowInfo() {
    }

    /// <summary>
    /// Message fields are deep-cloned, while bools, the enum and the immutable string are copied
    /// directly.
    /// </summary>
    public WindowInfo(WindowInfo other) : this() {
      WindowId = other.windowId_ != null ? other.WindowId.Clone() : null;
      Size = other.size_ != null ? other.Size.Clone() : null;
      WindowPosition = other.windowPosition_ != null ? other.WindowPosition.Clone() : null;
      isChanged_ = other.isChanged_;
      windowState_ = other.windowState_;
      isActive_ = other.isActive_;
      Area = other.area_ != null ? other.Area.Clone() : null;
      title_ = other.title_;
      isTitleOverriden_ = other.isTitleOverriden_;
      isUnloaded_ = other.isUnloaded_;
      UnloadedOn = other.unloadedOn_ != null ? other.UnloadedOn.Clone() : null;
      OpenedOn = other.openedOn_ != null ? other.OpenedOn.Clone() : null;
      Pinned = other.pinned_ != null ? other.Pinned.Clone() : null;
      UpdatedOn = other.updatedOn_ != null ? other.UpdatedOn.Clone() : null;
      isTopmost_ = other.isTopmost_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public WindowInfo Clone() {
      return new WindowInfo(this);
    }

    public global::Generated.BrariVan.WindowId WindowId {
      get { return windowId_; }
      set {
        windowId_ = value;
      }
    }

    public global::Generated.BrariVan.Size Size {
      get { return size_; }
      set {
        size_ = value;
      }
    }

    public global::Generated.BrariVan.OptionalScreenRectanglePosition WindowPosition {
      get { return windowPosition_; }
      set {
        windowPosition_ = value;
      }
    }

    public bool IsChanged {
      get { return isChanged_; }
      set {
        isChanged_ = value;
      }
    }

    public global::Generated.BrariVan.WindowState WindowState {
      get { return windowState_; }
      set {
        windowState_ = value;
      }
    }

    public bool IsActive {
      get { return isActive_; }
      set {
        isActive_ = value;
      }
    }

    public global::Generated.BrariVan.Area Area {
      get { return area_; }
      set {
        area_ = value;
      }
    }

    public string Title {
      get { return title_; }
      set {
        // CheckNotNull throws ArgumentNullException for null, so a title can be cleared only by
        // assigning an empty string.
        title_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public bool IsTitleOverriden {
      get { return isTitleOverriden_; }
      set {
        isTitleOverriden_ = value;
      }
    }

    public bool IsUnloaded {
      get { return isUnloaded_; }
      set {
        isUnloaded_ = value;
      }
    }

    public global::Generated.BrariVan.OptionalTimestamp UnloadedOn {
      get { return unloadedOn_; }
      set {
        unloadedOn_ = value;
      }
    }

    public global::Generated.BrariVan.OptionalTimestamp OpenedOn {
      get { return openedOn_; }
      set {
        openedOn_ = value;
      }
    }

    public global::Generated.BrariVan.Pinned Pinned {
      get { return pinned_; }
      set {
        pinned_ = value;
      }
    }

    public global::Generated.BrariVan.OptionalTimestamp UpdatedOn {
      get { return updatedOn_; }
      set {
        updatedOn_ = value;
      }
    }

    public bool IsTopmost {
      get { return isTopmost_; }
      set {
        isTopmost_ = value;
      }
    }


    public override bool Equals(object other) {
      return Equals(other as WindowInfo);
    }

    /// <summary>
    /// Compares every field. Message fields go through static object.Equals, which accepts nulls on
    /// either side, and Title uses string equality. Unknown fields must match as well.
    /// </summary>
    public bool Equals(WindowInfo other) {
      if (other == null) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(WindowId, other.WindowId)) return false;
      if (!object.Equals(Size, other.Size)) return false;
      if (!object.Equals(WindowPosition, other.WindowPosition)) return false;
      if (IsChanged != other.IsChanged) return false;
      if (WindowState != other.WindowState) return false;
      if (IsActive != other.IsActive) return false;
      if (!object.Equals(Area, other.Area)) return false;
      if (Title != other.Title) return false;
      if (IsTitleOverriden != other.IsTitleOverriden) return false;
      if (IsUnloaded != other.IsUnloaded) return false;
      if (!object.Equals(UnloadedOn, other.UnloadedOn)) return false;
      if (!object.Equals(OpenedOn, other.OpenedOn)) return false;
      if (!object.Equals(Pinned, other.Pinned)) return false;
      if (!object.Equals(UpdatedOn, other.UpdatedOn)) return false;
      if (IsTopmost != other.IsTopmost) return false;
      return object.Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Only non-default fields contribute, which matches Equals, since two defaults compare equal.
    /// For example, a message with only IsActive set to true hashes as 1 XOR true.GetHashCode().
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      if (windowId_ != null) hash ^= WindowId.GetHashCode();
      if (size_ != null) hash ^= Size.GetHashCode();
      if (windowPosition_ != null) hash ^= WindowPosition.GetHashCode();
      if (IsChanged != false) hash ^= IsChanged.GetHashCode();
      if (WindowState != global::Generated.BrariVan.WindowState.Normal) hash ^= WindowState.GetHashCode();
      if (IsActive != false) hash ^= IsActive.GetHashCode();
      if (area_ != null) hash ^= Area.GetHashCode();
      if (Title.Length != 0) hash ^= Title.GetHashCode();
      if (IsTitleOverriden != false) hash ^= IsTitleOverriden.GetHashCode();
      if (IsUnloaded != false) hash ^= IsUnloaded.GetHashCode();
      if (unloadedOn_ != null) hash ^= UnloadedOn.GetHashCode();
      if (openedOn_ != null) hash ^= OpenedOn.GetHashCode();
      if (pinned_ != null) hash ^= Pinned.GetHashCode();
      if (updatedOn_ != null) hash ^= UpdatedOn.GetHashCode();
      if (IsTopmost != false) hash ^= IsTopmost.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Fields are written in ascending field-number order. Bools and the enum use wire type 0: for
    /// example tag 32 = 4&lt;&lt;3 | 0 and tag 40 = 5&lt;&lt;3 | 0. Messages and the string use
    /// wire type 2: for example tag 58 = 7&lt;&lt;3 | 2 and tag 66 = 8&lt;&lt;3 | 2. Field 15 (tag
    /// 120) is the highest number whose tag still fits in one byte.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (windowId_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(WindowId);
      }
      if (size_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Size);
      }
      if (windowPosition_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(WindowPosition);
      }
      // A bool is written only when it is true, since false is the default and is omitted.
      if (IsChanged != false) {
        output.WriteRawTag(32);
        output.WriteBool(IsChanged);
      }
      if (WindowState != global::Generated.BrariVan.WindowState.Normal) {
        output.WriteRawTag(40);
        output.WriteEnum((int) WindowState);
      }
      if (IsActive != false) {
        output.WriteRawTag(48);
        output.WriteBool(IsActive);
      }
      if (area_ != null) {
        output.WriteRawTag(58);
        output.WriteMessage(Area);
      }
      if (Title.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(Title);
      }
      if (IsTitleOverriden != false) {
        output.WriteRawTag(72);
        output.WriteBool(IsTitleOverriden);
      }
      if (IsUnloaded != false) {
        output.WriteRawTag(80);
        output.WriteBool(IsUnloaded);
      }
      if (unloadedOn_ != null) {
        output.WriteRawTag(90);
        output.WriteMessage(UnloadedOn);
      }
      if (openedOn_ != null) {
        output.WriteRawTag(98);
        output.WriteMessage(OpenedOn);
      }
      if (pinned_ != null) {
        output.WriteRawTag(106);
        output.WriteMessage(Pinned);
      }
      if (updatedOn_ != null) {
        output.WriteRawTag(114);
        output.WriteMessage(UpdatedOn);
      }
      if (IsTopmost != false) {
        output.WriteRawTag(120);
        output.WriteBool(IsTopmost);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Each present bool costs 2 bytes, one tag byte plus a one-byte varint. The enum's varint
    /// length depends on its numeric value, so it is computed.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (windowId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(WindowId);
      }
      if (size_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Size);
      }
      if (windowPosition_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(WindowPosition);
      }
      // Worked case: a message with only IsChanged and IsTopmost set to true has size 2 + 2 = 4.
      if (IsChanged != false) {
        size += 1 + 1;
      }
      if (WindowState != global::Generated.BrariVan.WindowState.Normal) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) WindowState);
      }
      if (IsActive != false) {
        size += 1 + 1;
      }
      if (area_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Area);
      }
      if (Title.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Title);
      }
      if (IsTitleOverriden != false) {
        size += 1 + 1;
      }
      if (IsUnloaded != false) {
        size += 1 + 1;
      }
      if (unloadedOn_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UnloadedOn);
      }
      if (openedOn_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OpenedOn);
      }
      if (pinned_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Pinned);
      }
      if (updatedOn_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UpdatedOn);
      }
      if (IsTopmost != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// A scalar is copied only when other's value is non-default. Merging therefore never resets a
    /// value: if this IsActive is true and other's is false, the result stays true, and an empty
    /// other Title keeps this Title. Message fields merge recursively into existing or newly
    /// created targets.
    /// </summary>
    public void MergeFrom(WindowInfo other) {
      if (other == null) {
        return;
      }
      if (other.windowId_ != null) {
        if (windowId_ == null) {
          windowId_ = new global::Generated.BrariVan.WindowId();
        }
        WindowId.MergeFrom(other.WindowId);
      }
      if (other.size_ != null) {
        if (size_ == null) {
          size_ = new global::Generated.BrariVan.Size();
        }
        Size.MergeFrom(other.Size);
      }
      if (other.windowPosition_ != null) {
        if (windowPosition_ == null) {
          windowPosition_ = new global::Generated.BrariVan.OptionalScreenRectanglePosition();
        }
        WindowPosition.MergeFrom(other.WindowPosition);
      }
      if (other.IsChanged != false) {
        IsChanged = other.IsChanged;
      }
      if (other.WindowState != global::Generated.BrariVan.WindowState.Normal) {
        WindowState = other.WindowState;
      }
      if (other.IsActive != false) {
        IsActive = other.IsActive;
      }
      if (other.area_ != null) {
        if (area_ == null) {
          area_ = new global::Generated.BrariVan.Area();
        }
        Area.MergeFrom(other.Area);
      }
      if (other.Title.Length != 0) {
        Title = other.Title;
      }
      if (other.IsTitleOverriden != false) {
        IsTitleOverriden = other.IsTitleOverriden;
      }
      if (other.IsUnloaded != false) {
        IsUnloaded = other.IsUnloaded;
      }
      if (other.unloadedOn_ != null) {
        if (unloadedOn_ == null) {
          unloadedOn_ = new global::Generated.BrariVan.OptionalTimestamp();
        }
        UnloadedOn.MergeFrom(other.UnloadedOn);
      }
      if (other.openedOn_ != null) {
        if (openedOn_ == null) {
          openedOn_ = new global::Generated.BrariVan.OptionalTimestamp();
        }
        OpenedOn.MergeFrom(other.OpenedOn);
      }
      if (other.pinned_ != null) {
        if (pinned_ == null) {
          pinned_ = new global::Generated.BrariVan.Pinned();
        }
        Pinned.MergeFrom(other.Pinned);
      }
      if (other.updatedOn_ != null) {
        if (updatedOn_ == null) {
          updatedOn_ = new global::Generated.BrariVan.OptionalTimestamp();
        }
        UpdatedOn.MergeFrom(other.UpdatedOn);
      }
      if (other.IsTopmost != false) {
        IsTopmost = other.IsTopmost;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// For a repeated scalar tag, the last occurrence wins. For a repeated message tag, the
    /// occurrences merge into one instance.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (windowId_ == null) {
              windowId_ = new global::Generated.BrariVan.WindowId();
            }
            input.ReadMessage(windowId_);
            break;
          }
          case 18: {
            if (size_ == null) {
              size_ = new global::Generated.BrariVan.Size();
            }
            input.ReadMessage(size_);
            break;
          }
          case 26: {
            if (windowPosition_ == null) {
              windowPosition_ = new global::Generated.BrariVan.OptionalScreenRectanglePosition();
            }
            input.ReadMessage(windowPosition_);
            break;
          }
          case 32: {
            IsChanged = input.ReadBool();
            break;
          }
          case 40: {
            // The value read is cast straight to the enum, with no range check, so numeric values
            // outside the declared members are kept as they are.
            windowState_ = (global::Generated.BrariVan.WindowState) input.ReadEnum();
            break;
          }
          case 48: {
            IsActive = input.ReadBool();
            break;
          }
          case 58: {
            if (area_ == null) {
              area_ = new global::Generated.BrariVan.Area();
            }
            input.ReadMessage(area_);
            break;
          }
          case 66: {
            // Goes through the Title setter and its null check, so the stored title stays
            // non-null.
            Title = input.ReadString();
            break;
          }
          case 72: {
            IsTitleOverriden = input.ReadBool();
            break;
          }
          case 80: {
            IsUnloaded = input.ReadBool();
            break;
          }
          case 90: {
            if (unloadedOn_ == null) {
              unloadedOn_ = new global::Generated.BrariVan.OptionalTimestamp();
            }
            input.ReadMessage(unloadedOn_);
            break;
          }
          case 98: {
            if (openedOn_ == null) {
              openedOn_ = new global::Generated.BrariVan.OptionalTimestamp();
            }
            input.ReadMessage(openedOn_);
            break;
          }
          case 106: {
            if (pinned_ == null) {
              pinned_ = new global::Generated.BrariVan.Pinned();
            }
            input.ReadMessage(pinned_);
            break;
          }
          case 114: {
            if (updatedOn_ == null) {
              updatedOn_ = new global::Generated.BrariVan.OptionalTimestamp();
            }
            input.ReadMessage(updatedOn_);
            break;
          }
          case 120: {
            IsTopmost = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion
