namespace GarlaTro.UI.Contracts.Modularity.ComponentFactories
{
  using BrariVan.Shell.Contracts.Modularity.Controllers;
  using BrariVan.Shell.Contracts.Modularity.Metadata;
  using System.Threading.Tasks;
  using GarlaTro.Contracts.InstanceContexts;
  using GarlaTro.UI.Contracts.Modularity.ComponentParts;
  using GarlaTro.UI.Contracts.StateSerialization;

  /// <summary>
  /// Collects the parts of a UI component and then creates it in Build.
  /// </summary>
  public interface IUiComponentPartBuilder
  {
    void SetPermission(IPermissionComponentPart permissionPart);

    void SetObservablePermission(IObservablePermissionComponentPart observablePermissionPart);

    /// <summary>
    /// Setting content part makes all other parts obsolete.
    /// </summary>
    void SetContent(IContentComponentPart contentPart);

    /// <summary>
    /// Provides the handler that saves and restores the content state.
    /// </summary>
    void SetStateHandler(IContentStateHandlerPart stateHandlerPart);

    void SetTitle(ITitleComponentPart titlePart);

    void SetSelection(ISelectionComponentPart selectionPart);

    void SetOrder(IOrderComponentPart orderPart);

    void SetController(IController controller);

    /// <summary>
    /// Some component factories will need to associate some ViewModel objects from 
    /// outside with the component. Means it comes like an "external deposit".
    /// </summary>
    void SetParameter(object parameter);

    void SetMetadata(ComponentMetadata metadata);
    void SetMetadata(ComponentPartMetadata metadata);

    /// <summary>
    /// The initial state that is handed to the component.
    /// </summary>
    void SetState(StateData state);

    void SetInstanceContext(IInstanceContextScope context);

    /// <summary>
    /// Builds the component from the parts set so far, so all setters must be called before this.
    /// </summary>
    Task Build();
  }
}
