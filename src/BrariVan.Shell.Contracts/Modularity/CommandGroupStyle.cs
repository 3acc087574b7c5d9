/*
 * Presentation styles for a command group; Default is an alias of Split, value zero.
 */
namespace BrariVan.Shell.Contracts.Modularity {
  public enum CommandGroupStyle {
    Default = Split,
    Split = 0,
    Menu
  }
}
