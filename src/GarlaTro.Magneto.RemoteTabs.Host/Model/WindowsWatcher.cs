/*
 * Keeps two lookups of live window components, one by window and one by component key. Add fills
 * both, and each entry is removed when its component is destroyed.
 */
using System.Collections.Concurrent;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class WindowsWatcher : IWindowsWatcher
    {
        private readonly ConcurrentDictionary<IWindow, IUiComponent> _windowToComponentKeyMap = new ConcurrentDictionary<IWindow, IUiComponent>();
        private readonly ConcurrentDictionary<UiKey, IUiComponent> _componentKeyToComponentMap = new ConcurrentDictionary<UiKey, IUiComponent>();

        public void Add(IWindow window, IUiComponent component)
        {
            // TryAdd keeps the first entry, so adding the same window or key again leaves the
            // earlier component in place.
            _windowToComponentKeyMap.TryAdd(window, component);
            _componentKeyToComponentMap.TryAdd(component.ComponentKey, component);
            component.WhenDestroyed(c =>
            {
                // On destruction the window is fetched again from the component's controllers
                // rather than taken from the Add call.
                Guard.IsTrue(c.TryGetController(out IWindow win));
                _windowToComponentKeyMap.TryRemove(win, out _);
                _componentKeyToComponentMap.TryRemove(component.ComponentKey, out _);
            });
        }

        public IUiComponent GetComponent(IWindow window)
        {
            // The window must have been added and not yet destroyed; the guard checks that the
            // lookup succeeded.
            Guard.IsTrue(_windowToComponentKeyMap.TryGetValue(window, out IUiComponent result));

            return result;
        }

        /// <summary>
        /// True for components that were added and have not yet been destroyed.
        /// </summary>
        public bool IsWindow(UiKey componentKey)
        {
            return _componentKeyToComponentMap.ContainsKey(componentKey);
        }
    }
}
