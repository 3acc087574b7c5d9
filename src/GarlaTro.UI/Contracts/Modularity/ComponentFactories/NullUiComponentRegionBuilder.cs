/*
 * Null-object region builder: the private constructor leaves Default as the only instance, and
 * both methods ignore their argument and return that instance, so chained calls change nothing.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentFactories {
  using BrariVan.Shell.Contracts.Modularity.Metadata;

  public sealed class NullUiComponentRegionBuilder : IUiComponentRegionBuilder {
    private NullUiComponentRegionBuilder() { }

    public static readonly NullUiComponentRegionBuilder Default = new NullUiComponentRegionBuilder();

    public IUiComponentRegionBuilder WithRegion(ComponentPartMetadata metadata) {
      return this;
    }

    public IUiComponentRegionBuilder WithInstanceScope(GarlaTro.Contracts.InstanceContexts.IInstanceContextScope context) {
      return this;
    }
  }
}
