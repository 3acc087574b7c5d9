using System.Collections.Generic;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Windows.Strategies.WindowActivationStrategies
{
	/// <summary>
	/// Strategy, which activate the <see cref="IWindow"/> which <see cref="IWindow"/> was last before the current.
	/// </summary>
	/// <remarks>
	/// This class can be used when it's necessary to activate the parent windows of the currently opened windows
	/// when all windows have no owner.
	/// </remarks>
	internal sealed class LastWindowActivationStrategy: IWindowActivationStrategy
	{
		/// <summary>
		/// Both collections are guarded by locking _components.
		/// </summary>
		readonly Dictionary<UiKey, IUiComponent> _components = new Dictionary<UiKey, IUiComponent>();
		/// <summary>
		/// Keys are pushed on every activation and never removed on deactivation, so the same key
		/// can appear several times and keys of unregistered components can remain until popped.
		/// </summary>
		readonly Stack<UiKey> _activeWindows = new Stack<UiKey>();

		public void Register(IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			lock (_components)
			{
				// Dictionary.Add throws if the same ComponentKey is registered twice.
				_components.Add(component.ComponentKey, component);
			}
		}

		public void Unregister(IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			lock (_components)
			{
				_components.Remove(component.ComponentKey);
			}
		}

		public void OnActivate(IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			lock (_components)
			{
				_activeWindows.Push(component.ComponentKey);
			}
		}

		public void OnDeactivate(IUiComponent component)
		{
			component.ArgumentIsNotNull("component");
		}

		public bool ActivateNextWindow(IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			IWindow activeWindow = null;

			lock (_components)
			{
				// Pops entries until a usable window is found; skipped entries are discarded for
				// good, including the closing component's own key.
				while (_activeWindows.Count > 0 && activeWindow == null)
				{
					UiKey activeWindowKey = _activeWindows.Pop();
					IUiComponent activeComponent = null;
					IWindow window;

					// Skips the closing component itself, components no longer registered, those
					// without an IWindow controller, and minimized windows.
					if (activeWindowKey != component.ComponentKey &&
						_components.TryGetValue(activeWindowKey, out activeComponent) &&
						activeComponent.TryGetController(out window) &&
						window.WindowState != System.Windows.WindowState.Minimized)
					{
						activeWindow = window;
					}
				}
			}

			if (activeWindow == null)
			{
				return false;
			}

			activeWindow.BringToFront();

			return activeWindow.Activate();
		}
	}
}
