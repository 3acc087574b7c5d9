namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using GarlaTro.UI.Contracts.Constants;
  using BrariVan.Shell.Contracts;
  using BrariVan.Shell.Contracts.Modularity;

  /// <summary>
  /// Window placement choices: ownership, modality and position.
  /// </summary>
  public interface IWindowStrategyControllerPart
  {
    /// <summary>
    /// When true, a position has already been applied.
    /// </summary>
    bool IsPositionAlreadySet { get; set; }
    bool IsModal { get; set; }
    WindowOwnerOption OwnerSpecification { get; set; }

    WindowPlacement? WindowPlacement { get; set; }

    /// <summary>
    /// In order to define custom windows families or similar stuff.
    /// You can subscribe to <see cref="IUiModule.ComponentControllerActivated"/> with
    /// a type filter. So you can access a <see cref="IUiComponentControllerBase"/> by type.
    /// </summary>
    UiKey FamilyKey { get; set; }

    /// <summary>
    /// Read-only, unlike the position flag beside it.
    /// </summary>
    bool ShouldApplyActivationStrategy { get; }
    bool ShouldApplyPositionStrategy { get; set; }
  }

}
