/*
 * Extends a component descriptor with the window layout and native handle of the window the
 * component lives in. The short constructor copies all seven values from an existing descriptor,
 * so the result matches it key for key and adds the window data.
 */
using System;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	public sealed class AmbassadorWindowComponentDescriptor : AmbassadorComponentDescriptor, IAmbassadorWindowComponentDescriptor
	{
		private readonly WindowLayout _window;
		private readonly IntPtr _windowHandle;

		/// <summary>
		/// The initializer reads the descriptor's members before any guard runs, so a null
		/// descriptor fails here with a NullReferenceException.
		/// </summary>
		public AmbassadorWindowComponentDescriptor(IAmbassadorComponentDescriptor descriptor, WindowLayout window, IntPtr windowHandle)
			: this(descriptor.ComponentKey, descriptor.FactoryKey, descriptor.RegionKey, descriptor.OwnerKey, descriptor.CorrelationId, descriptor.RootRegionKey, descriptor.IsRestoredFromLayout, window, windowHandle)
		{ }

		public AmbassadorWindowComponentDescriptor(UiKey componentKey, UiKey factoryKey, UiKey regionKey, UiKey ownerKey, UiKey correlationId, UiKey rootRegionKey, bool isRestoredFromLayout, WindowLayout window, IntPtr windowHandle)
			: base(componentKey, factoryKey, regionKey, ownerKey, correlationId, rootRegionKey, isRestoredFromLayout)
		{
			// Only the window is guarded; the handle is stored without any check.
			Guard.ArgumentIsNotNull(window, "window");
			_window = window;
			_windowHandle = windowHandle;
		}

		public WindowLayout Window
		{
			get { return _window; }
		}

		public IntPtr WindowHandle
		{
			get { return _windowHandle; }
		}
	}
}
