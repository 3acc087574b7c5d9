/*
 * Builds region objects fluently. WithRegion and WithInstanceScope each return a builder, so calls
 * chain, and the generic variant ends the chain with BuildAsync. The director's CreateAsync takes
 * the owning controller and a typed builder and yields the built value asynchronously.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentFactories
{
  using BrariVan.Shell.Contracts.Modularity.Controllers;
  using BrariVan.Shell.Contracts.Modularity.Metadata;
  using System.Threading.Tasks;
  using GarlaTro.Contracts.InstanceContexts;

  public interface IUiComponentRegionBuilder
  {
    IUiComponentRegionBuilder WithRegion(
      ComponentPartMetadata metadata);

    IUiComponentRegionBuilder WithInstanceScope(
      IInstanceContextScope context);
  }

  public interface IUiComponentRegionBuilderDirector
  {
    Task<T> CreateAsync<T>(IController component, IUiComponentRegionBuilder<T> builder);
  }

  public interface IUiComponentRegionBuilder<T> : IUiComponentRegionBuilder
  {
    Task<T> BuildAsync();
  }
}
