namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Shell.Contracts.Modularity;

  /// <summary>
  /// This component part provides aUi factory in case you needed another
  /// component in your construction phase of this component.
  /// </summary>
  public interface ILinkedFactoryComponentPart
  {
    /// <summary>
    /// A factory for other components that is needed while this one is being built.
    /// </summary>
    IUiFactory LinkedComponentFactory { get; set; }
  }
}
