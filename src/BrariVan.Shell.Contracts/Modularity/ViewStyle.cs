/*
 * Numbered presentation styles for a view, with Default as zero.
 */
namespace BrariVan.Shell.Contracts.Modularity {
  public enum ViewStyle {
    Default = 0,
    Floating = 1,
    Abfx2 = 2,
    Detached = 3,
    Info = 4,
    ToolWindow = 5,
    FixedToolWindow = 6,
    Primary = 7,
    Fixed = 8
  }
}
