/*
 * Identifies how a flyout ended: a result is a GUID key plus a display name. Cancel and Close are
 * predefined static instances, and the protected constructor lets subclasses define more. Equality
 * and hashing use only Key, so two results with the same key are equal whatever their names.
 */
namespace GarlaTro.UI.Contracts.Flyout {
  using System;

  public class FlyoutResult : IEquatable<FlyoutResult> {
    static readonly Guid CancelGuid = Guid.Parse("{4436A64E-7693-41E0-BE55-5DF060FED9B0}");
    static readonly Guid CloseGuid = Guid.Parse("{683146DF-3093-4521-B952-69F27339B474}");

    public static readonly FlyoutResult Cancel = new FlyoutResult(CancelGuid, "Cancel");
    public static readonly FlyoutResult Close = new FlyoutResult(CloseGuid, "Close");

    protected FlyoutResult(Guid key, string readableName) {
      this.Key = key;
      this.ReadableName = readableName;
    }

    public string ReadableName { get; private set; }

    public Guid Key { get; private set; }

    public bool Equals(FlyoutResult other) {
      if (ReferenceEquals(null, other))
        return false;

      if (ReferenceEquals(this, other))
        return true;

      return Equals(this.Key, other.Key);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;

      // The object overload also requires identical runtime types, which the typed overload does
      // not check.
      if (obj.GetType() != this.GetType()) return false;

      return Equals((FlyoutResult)obj);
    }

    public override int GetHashCode() {
      unchecked {
        return this.Key.GetHashCode();
      }
    }
  }
}
