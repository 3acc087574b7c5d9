/*
 * Holds a title postfix provider that can be set once. Before it is set, an empty postfix is
 * returned for every window. The lock keeps reads and the one-time set consistent.
 */
using System;

using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
	#region Class: WindowTitlePostfixCalculatorBridge

	internal class WindowTitlePostfixCalculatorBridge : IWindowTitlePostfixCalculator, IWindowTitlePostfixProvider
	{
		private readonly object _providerAccess = new object();
		private Func<IWindow, string> _provider;

		public string GetTitlePostfix(IWindow window)
		{
			lock (_providerAccess)
			{
				return _provider == null ? string.Empty : _provider(window);
			}
		}

		public Func<IWindow, string> Provider
		{
			set
			{
				lock (_providerAccess)
				{
					if (_provider != null)
					{
						// A second assignment throws, even with the same function. Assigning null
						// leaves the provider unset, so a later assignment still succeeds.
						throw new InvalidOperationException("Title postfix provider is already set");
					}
					_provider = value;
				}
			}
		}
	}

	#endregion
}
