/*
 * Exposes a serializer typed to one controller type as the untyped IUiComponentSerializer. It
 * null-checks the controller and section, casts the controller to TController and passes the calls
 * through unchanged.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Contracts.Modularity {

  /// <summary>
  /// A state serializer for controllable UI components.
  /// </summary>
  internal sealed class UiComponentSerializer<TController> : IUiComponentSerializer
    where TController : IController {

    private readonly IUiComponentSerializer<TController> _serializer;

    /// <summary>
    /// Creates a new instance of the <see cref="UiComponentSerializer{TController}"/>.
    /// </summary>
    /// <param name="serializer">The underlying state serializer.</param>
    public UiComponentSerializer(IUiComponentSerializer<TController> serializer) {
      Guard.ArgumentIsNotNull(serializer, nameof(serializer));

      _serializer = serializer;
    }

    public Task<object> LoadAsync(IController controller, ILayoutSection section) {
      Guard.ArgumentIsNotNull(controller, nameof(controller));
      Guard.ArgumentIsNotNull(section, nameof(section));

      // A controller of another type makes this cast throw InvalidCastException before the inner
      // serializer is called.
      return _serializer.LoadAsync((TController) controller, section);
    }

    public Task<bool> SaveAsync(IController controller, ILayoutSection section, object component) {
      Guard.ArgumentIsNotNull(controller, nameof(controller));
      Guard.ArgumentIsNotNull(section, nameof(section));

      // The component object is neither checked for null nor cast here; it is passed to the inner
      // serializer as it is.
      return _serializer.SaveAsync((TController) controller, section, component);
    }

  }

}
