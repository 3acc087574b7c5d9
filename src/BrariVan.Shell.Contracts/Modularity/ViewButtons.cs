/*
 * Flags for the buttons a view shows; All is ~None, so every bit is set and its value is -1.
 */
namespace BrariVan.Shell.Contracts.Modularity {
  using System;
  using System.Runtime.Serialization;

  [Flags]
  [DataContract(Name = nameof(ViewButtons))]
  public enum ViewButtons {
    [EnumMember] None = 0,
    [EnumMember] Minimize = 1 << 0,
    [EnumMember] Maximize = 1 << 1,
    [EnumMember] All = ~None
  }
}
