/*
 * Holds a shared namespace name constant, excluded from code coverage.
 */
namespace BrariVan.Shell.Contracts {
  using System.Diagnostics.CodeAnalysis;

  [ExcludeFromCodeCoverage]
  public static class Namespaces {
    public const string Autobahn = "autobahn";
  }
}
