/*
 * Sets the container window's root style from its tabs. A single tab whose view style is neither
 * Default nor Primary gets the secondary style, and every other case gets the default style. Both
 * styles are loaded on the first UI update, and the default is taken from the root visual's style
 * as it is at that moment. Updates run on the UI thread with a version, so stale updates are
 * skipped.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Application;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
	#region Class: WindowStyleCalculator

	internal class WindowStyleCalculator : IComponentCountObserver, IDisposable
	{
		private readonly IApplicationProxy _application;
		private Style _defaultStyle;
		/// <summary>
		/// Only read and written inside the UI-thread actions below.
		/// </summary>
		private bool _initialized;
		private Style _secondaryMagnetoWindowStyle;

		public WindowStyleCalculator(IApplicationProxy application)
		{
			_application = application;
		}

		public Task OnSingleComponent(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent singleComponent)
		{
			return containerComponentContext.ExecuteOnUiIfNotStaleAsync(c =>
			{
				InitStyles(c);
				Style style = _defaultStyle;
				// For example, a single Primary tab keeps the default style.
				if (singleComponent.ViewStyle != ViewStyle.Default && singleComponent.ViewStyle != ViewStyle.Primary)
				{
					style = _secondaryMagnetoWindowStyle;
				}
				GetFrameworkElement(containerComponentContext.ContainerComponent).Style = style;
			}, version);
		}

		public Task OnMultipleComponents(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent[] components)
		{
			return containerComponentContext.ExecuteOnUiIfNotStaleAsync(c =>
			{
				InitStyles(c);
				// Any number of tabs above one goes back to the captured default style.
				GetFrameworkElement(containerComponentContext.ContainerComponent).Style = _defaultStyle;
			}, version);
		}

		public void Dispose()
		{
		}

		private static FrameworkElement GetFrameworkElement(IMagnetoWindowComponent containerComponent)
		{
			return (FrameworkElement)containerComponent.Window.RootVisual;
		}

		private void InitStyles(IMagnetoWindowComponent containerComponent)
		{
			if (!_initialized)
			{
				_secondaryMagnetoWindowStyle = (Style)_application.FindResource(MagnetoWindowStyles.SecondaryWindowStyle);
				// Captures the style in place before this class changes it, so later updates can
				// restore it.
				_defaultStyle = GetFrameworkElement(containerComponent).Style;
				_initialized = true;
			}
		}
	}

	#endregion
}
