/*
 * Holds one command message made of five optional sub-messages (context, bring-to-front, text
 * update, full screen, new window), each kept as a reference that is null when absent. It converts
 * to and from the protocol buffer wire format with the Google.Protobuf library. WriteTo and
 * CalculateSize walk the same fields in the same order, so the size reported matches the bytes
 * written. The two MergeFrom overloads fill fields either from another instance or from an input
 * stream, and both merge into sub-messages that are already present rather than replacing them.
 * Fields the parser does not recognise are kept in _unknownFields and written back out, so they
 * survive a read-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan.Pandora {

  /// <summary>
  /// The five fields are not grouped as alternatives, so a single command can carry any combination
  /// of them at once; callers must check each property for null.
  /// </summary>
  public sealed class PandoraCommand : pb::IMessage<PandoraCommand> {
    /// <summary>
    /// Parser creates an empty instance and then calls MergeFrom(CodedInputStream) on it, so
    /// parsing follows the same path as merging into a fresh object.
    /// </summary>
    private static readonly pb::MessageParser<PandoraCommand> _parser = new pb::MessageParser<PandoraCommand>(() => new PandoraCommand());
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<PandoraCommand> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 must stay in step with the order in which PandoraReflection registers message
      // types; reordering that list would make this return another message's descriptor.
      get { return global::Generated.BrariVan.Pandora.PandoraReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Stays null until an unrecognised tag is read or merged, which is why every use of it below
    /// is guarded by a null check.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public PandoraCommand() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public PandoraCommand(PandoraCommand other) : this() {
      // Each present sub-message is cloned rather than shared, so later changes to the copy never
      // show up in the source; absent ones stay null.
      Context = other.context_ != null ? other.Context.Clone() : null;
      BringToFront = other.bringToFront_ != null ? other.BringToFront.Clone() : null;
      UpdateText = other.updateText_ != null ? other.UpdateText.Clone() : null;
      FullScreen = other.fullScreen_ != null ? other.FullScreen.Clone() : null;
      NewWindow = other.newWindow_ != null ? other.NewWindow.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public PandoraCommand Clone() {
      return new PandoraCommand(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    /// <summary>
    /// Unlike the scalar fields in other Pandora messages, a null here means "not set", and that
    /// state is kept through serialization.
    /// </summary>
    private global::Generated.BrariVan.Pandora.PandoraContextCommand context_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Generated.BrariVan.Pandora.PandoraContextCommand Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "bring_to_front" field.</summary>
    public const int BringToFrontFieldNumber = 2;
    private global::Generated.BrariVan.Pandora.PandoraBringToFrontCommand bringToFront_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Generated.BrariVan.Pandora.PandoraBringToFrontCommand BringToFront {
      get { return bringToFront_; }
      set {
        bringToFront_ = value;
      }
    }

    /// <summary>Field number for the "update_text" field.</summary>
    public const int UpdateTextFieldNumber = 3;
    private global::Generated.BrariVan.Pandora.PandoraUpdateTextCommand updateText_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Generated.BrariVan.Pandora.PandoraUpdateTextCommand UpdateText {
      get { return updateText_; }
      set {
        updateText_ = value;
      }
    }

    /// <summary>Field number for the "full_screen" field.</summary>
    public const int FullScreenFieldNumber = 4;
    private global::Generated.BrariVan.Pandora.PandoraFullScreenCommand fullScreen_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Generated.BrariVan.Pandora.PandoraFullScreenCommand FullScreen {
      get { return fullScreen_; }
      set {
        fullScreen_ = value;
      }
    }

    /// <summary>Field number for the "new_window" field.</summary>
    public const int NewWindowFieldNumber = 5;
    private global::Generated.BrariVan.Pandora.PandoraNewWindowCommand newWindow_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Generated.BrariVan.Pandora.PandoraNewWindowCommand NewWindow {
      get { return newWindow_; }
      set {
        newWindow_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      // Any argument that is not a PandoraCommand, including null, becomes null through the cast
      // and so compares unequal.
      return Equals(other as PandoraCommand);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(PandoraCommand other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two nulls as equal and otherwise calls the sub-message's own value
      // comparison, so two separately built but identical commands are equal.
      if (!object.Equals(Context, other.Context)) return false;
      if (!object.Equals(BringToFront, other.BringToFront)) return false;
      if (!object.Equals(UpdateText, other.UpdateText)) return false;
      if (!object.Equals(FullScreen, other.FullScreen)) return false;
      if (!object.Equals(NewWindow, other.NewWindow)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only present parts; a command with no fields and no unknown fields
      // therefore hashes to 1.
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (bringToFront_ != null) hash ^= BringToFront.GetHashCode();
      if (updateText_ != null) hash ^= UpdateText.GetHashCode();
      if (fullScreen_ != null) hash ^= FullScreen.GetHashCode();
      if (newWindow_ != null) hash ^= NewWindow.GetHashCode();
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
      // Each tag is the field number shifted left three bits, OR'd with wire type 2
      // (length-delimited): field 1 gives 8|2 = 10, field 2 gives 18, and so on up to field 5 =
      // 42.
      if (context_ != null) {
        output.WriteRawTag(10);
        // WriteMessage writes the sub-message's length prefix before its bytes, which is what lets
        // the reader find where it ends.
        output.WriteMessage(Context);
      }
      if (bringToFront_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(BringToFront);
      }
      if (updateText_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(UpdateText);
      }
      if (fullScreen_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(FullScreen);
      }
      if (newWindow_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(NewWindow);
      }
      if (_unknownFields != null) {
        // Unknown fields are written last, after all known fields.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        // Every tag here is below 128, so it fits in one varint byte; ComputeMessageSize already
        // includes the length prefix, so only the 1 for the tag is added.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (bringToFront_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(BringToFront);
      }
      if (updateText_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UpdateText);
      }
      if (fullScreen_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FullScreen);
      }
      if (newWindow_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(NewWindow);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(PandoraCommand other) {
      // Merging from null leaves this instance unchanged instead of throwing.
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        // An empty sub-message is created only when needed; if one exists, the other's fields are
        // merged into it, so values already set here and not set in the other survive.
        if (context_ == null) {
          context_ = new global::Generated.BrariVan.Pandora.PandoraContextCommand();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.bringToFront_ != null) {
        if (bringToFront_ == null) {
          bringToFront_ = new global::Generated.BrariVan.Pandora.PandoraBringToFrontCommand();
        }
        BringToFront.MergeFrom(other.BringToFront);
      }
      if (other.updateText_ != null) {
        if (updateText_ == null) {
          updateText_ = new global::Generated.BrariVan.Pandora.PandoraUpdateTextCommand();
        }
        UpdateText.MergeFrom(other.UpdateText);
      }
      if (other.fullScreen_ != null) {
        if (fullScreen_ == null) {
          fullScreen_ = new global::Generated.BrariVan.Pandora.PandoraFullScreenCommand();
        }
        FullScreen.MergeFrom(other.FullScreen);
      }
      if (other.newWindow_ != null) {
        if (newWindow_ == null) {
          newWindow_ = new global::Generated.BrariVan.Pandora.PandoraNewWindowCommand();
        }
        NewWindow.MergeFrom(other.NewWindow);
      }
      // Combines both unknown-field sets, and the result can stay null when both are null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag not listed below, including a known field number sent with an unexpected
            // wire type, is kept as an unknown field rather than rejected.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              context_ = new global::Generated.BrariVan.Pandora.PandoraContextCommand();
            }
            // ReadMessage reads into the existing instance, so if the same field appears twice in
            // the stream, the second occurrence merges with the first instead of replacing it.
            input.ReadMessage(context_);
            break;
          }
          case 18: {
            if (bringToFront_ == null) {
              bringToFront_ = new global::Generated.BrariVan.Pandora.PandoraBringToFrontCommand();
            }
            input.ReadMessage(bringToFront_);
            break;
          }
          case 26: {
            if (updateText_ == null) {
              updateText_ = new global::Generated.BrariVan.Pandora.PandoraUpdateTextCommand();
            }
            input.ReadMessage(updateText_);
            break;
          }
          case 34: {
            if (fullScreen_ == null) {
              fullScreen_ = new global::Generated.BrariVan.Pandora.PandoraFullScreenCommand();
            }
            input.ReadMessage(fullScreen_);
            break;
          }
          case 42: {
            if (newWindow_ == null) {
              newWindow_ = new global::Generated.BrariVan.Pandora.PandoraNewWindowCommand();
            }
            input.ReadMessage(newWindow_);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
