/*
 * Tracks registered windows both by component key and by native window handle. When a component
 * needs a successor, it activates that window's owner, provided the owner is also registered.
 */
using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Windows.Strategies.WindowActivationStrategies
{
	/// <summary>
	/// Strategy, which activate the <see cref="IWindow"/>'s owner <see cref="IWindow"/> of the current <see cref="IWindow"/>.
	/// </summary>
	[UsedImplicitly]
	internal sealed class OwnerWindowActivationStrategy: IWindowActivationStrategy
	{
		readonly Dictionary<UiKey, IWindow> _components = new Dictionary<UiKey, IWindow>();
		readonly Dictionary<IntPtr, IWindow> _windowsToComponents = new Dictionary<IntPtr, IWindow>();

		public void Register(IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			IWindow controller;
			// Components without a window controller, or whose handle is still zero, are not
			// tracked. ActivateNextWindow later returns false for them.
			if (!component.TryGetController(out controller))
			{
				return;
			}

			IntPtr windowHandle = controller.Handle;
			if (windowHandle == IntPtr.Zero)
			{
				return;
			}

			lock (_components)
			{
				// Dictionary.Add throws on a duplicate key or handle, so registering the same
				// component or window twice fails.
				_components.Add(component.ComponentKey, controller);
				_windowsToComponents.Add(windowHandle, controller);
			}
		}

		public void Unregister(IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			// The lock on _components guards both dictionaries, keeping them in step.
			lock (_components)
			{
				IWindow controller;
				if (_components.TryGetValue(component.ComponentKey, out controller))
				{
					_components.Remove(component.ComponentKey);
					_windowsToComponents.Remove(controller.Handle);
				}
			}
		}

		public void OnActivate(IUiComponent component)
		{
			component.ArgumentIsNotNull("component");
		}

		public void OnDeactivate(IUiComponent component)
		{
			component.ArgumentIsNotNull("component");
		}

		public bool ActivateNextWindow(IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			IWindow activeController = null;

			lock (_components)
			{
				IWindow parentController;

				if (_components.TryGetValue(component.ComponentKey, out parentController))
				{
					// The owner is found only through the handle map. An owner that was never
					// registered, or a zero OwnerHandle, leaves activeController null and gives
					// false.
					_windowsToComponents.TryGetValue(parentController.OwnerHandle, out activeController);
				}
			}

			if (activeController != null)
			{
				activeController.BringToFront();

				return activeController.Activate();
			}

			return false;
		}
	}
}
