/*
 * Factories that create UI components identified by FactoryKey, optionally into a given region or
 * from a component context. IUiFactory<TController> re-declares the three CreateAsync calls with
 * new so that they return the typed controller.
 */
namespace BrariVan.Shell.Contracts.Modularity {
  using System.Threading.Tasks;
  using BrariVan.Shell.Contracts.Modularity.Controllers;
  using GarlaTro.UI.Contracts.Modularity;

  public interface IUiFactory {
    UiKey FactoryKey { get; }

    Task<IController> CreateAsync();

    Task<IController> CreateAsync(UiKey regionKey);

    Task<IController> CreateAsync(IUiFactoryComponentContext context);
  }

  public interface IUiFactory<TController> : IUiFactory where TController : class {
    new Task<TController> CreateAsync();

    new Task<TController> CreateAsync(UiKey regionKey);

    new Task<TController> CreateAsync(IUiFactoryComponentContext context);
  }

  /// <summary>
  /// Adds overloads that pass a parameter; TParam is contravariant, so a factory taking a base
  /// parameter type can be used where one taking a derived type is expected.
  /// </summary>
  public interface IUiFactory<TController, in TParam> : IUiFactory<TController> where TController : class {
    Task<TController> CreateAsync(TParam param);

    Task<TController> CreateAsync(TParam param, UiKey regionKey);

    Task<TController> CreateAsync(TParam param, IUiFactoryComponentContext context);
  }
}
