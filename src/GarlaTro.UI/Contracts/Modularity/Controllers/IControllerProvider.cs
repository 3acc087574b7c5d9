namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
  /// <summary>
  /// Provides access via <see cref="TryGetController{TController}(out TController)"/>
  /// to controllers.
  /// </summary>
  public interface IControllerProvider
  {
    /// <summary>
    /// Provides access to available controllers by type.
    /// </summary>
    /// <typeparam name="TController">The type of the controller.</typeparam>
    /// <param name="controller">The controller found</param>
    bool TryGetController<TController>(out TController controller)
      where TController : class;
  }
}
