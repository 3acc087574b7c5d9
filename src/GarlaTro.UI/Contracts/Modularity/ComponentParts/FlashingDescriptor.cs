/*
 * Serializable description of how a window flashes, made of flash options, a repeat count and a
 * period, compared by value.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts {
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  public class FlashingDescriptor : IEquatable<FlashingDescriptor> {
    /// <summary>
    /// Count defaults to uint.MaxValue and Period to zero when they are not given.
    /// </summary>
    public FlashingDescriptor(GarlaTro.UI.WinAPI.FlashWindowOptions options, uint count = uint.MaxValue, uint period = 0) {
      this.Options = options;
      this.Count = count;
      this.Period = period;
    }

    /// <summary>
    /// Setters are private, so values come from the constructor or from the data contract
    /// serializer.
    /// </summary>
    [DataMember]
    public GarlaTro.UI.WinAPI.FlashWindowOptions Options { get; private set; }

    [DataMember]
    public uint Count { get; private set; }

    [DataMember]
    public uint Period { get; private set; }

    public bool Equals(FlashingDescriptor other) {
      if (other == null) {
        return false;
      }

      if (ReferenceEquals(this, other)) {
        return true;
      }

      return this.Options == other.Options && this.Count == other.Count && this.Period == other.Period;
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) {
        return false;
      }

      if (ReferenceEquals(this, obj)) {
        return true;
      }

      // Requires identical runtime types, which the typed overload does not check.
      if (obj.GetType() != this.GetType()) {
        return false;
      }

      return this.Equals((FlashingDescriptor)obj);
    }

    /// <summary>
    /// Combines the three values with multiply-by-397 and XOR; casting uint to int wraps around.
    /// With the defaults Options 0, Count uint.MaxValue and Period 0, the steps give 0, then
    /// (0*397)^-1 = -1, then (-1*397)^0 = -397.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        int hashCode = (int)this.Options;
        hashCode = (hashCode * 397) ^ (int)this.Count;
        hashCode = (hashCode * 397) ^ (int)this.Period;
        return hashCode;
      }
    }
  }
}
