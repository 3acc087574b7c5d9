/*
 * Fetches a controller of type T from a view controller or a controller provider. The
 * IViewController overloads cast to IUiComponent and use its lookup, and the provider overload
 * turns a failed TryGetController into an InvalidOperationException that names the requested type.
 */
using System;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.Helpers
{
    public static class ViewControllerExtensions
    {
        public static T GetController<T>(this IViewController controller) where T : class
        {
            // The cast throws InvalidCastException if the controller does not implement
            // IUiComponent.
            return ((IUiComponent)controller).GetController<T>();
        }

        public static T GetController<T>(this IControllerProvider controller) where T : class
        {
            if (controller.TryGetController<T>(out var result))
            {
                return result;
            }

            throw new InvalidOperationException($"Cannot get controller '{typeof(T)}' from a component");
        }

        public static bool TryGetController<T>(this IViewController controller, out T result) where T : class
        {
            return ((IUiComponent)controller).TryGetController<T>(out result);
        }
    }
}
