/*
 * Choices for window placement; AlreadySet comes first and so is the default value zero.
 */
namespace BrariVan.Shell.Contracts {
  using System.Diagnostics.CodeAnalysis;
  using BrariVan.Common;

  public enum WindowPlacement {
    AlreadySet,
    CenterOwner,
    PrimaryScreenCenter,
    PrimaryScreenTopRight,
    PureCenterActiveScreen
  }
}
