using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Modularity.ViewParts
{
    /// <summary>
    /// Component handler to construct view parts.
    /// </summary>
    /// <remarks>
    /// If you need to implement this interface, make you sure you inherit your construction process from <see cref="ViewPartConstructor"/>.
    /// </remarks>
    public interface IViewPartConstructor : IViewPartRepository
    {
        /// <summary>
        /// Handler for <see cref="IUiHandlerManager"/> registration.
        /// </summary>
        /// <param name="context">
        /// A context of handling.
        /// </param>
        void HandleComponent(IUiComponentHandlerContext context);
    }
}
