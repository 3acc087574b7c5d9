/*
 * Exposes a WPF element's load state as a load part. IsLoaded reads the element directly, and each
 * Loaded routed event from the element is passed on as a plain Loaded event through RaiseEvent.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using System.Windows;
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;
	using UI.Utility;

	public sealed class LoadComponentPartAdapter : ILoadComponentPart
	{
		private readonly FrameworkElement _element;

		public LoadComponentPartAdapter(FrameworkElement element)
		{
			Guard.ArgumentIsNotNull(element, "element");

			_element = element;
			_element.Loaded += OnLoaded;
		}

		public event EventHandler Loaded;

		public bool IsLoaded
		{
			get
			{
				return _element.IsLoaded;
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.RaiseEvent(Loaded, EventArgs.Empty);
		}
	}
}
