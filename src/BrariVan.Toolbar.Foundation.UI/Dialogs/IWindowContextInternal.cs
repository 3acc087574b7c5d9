/*
 * Internal contract exposing a non-null window, mirroring IWindowContext's Window property.
 */
using BrariVan.Toolbar.Foundation.UI.Windows;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	internal interface IWindowContextInternal
	{
		[NotNull]
		IWindow Window { get; }
	}
}
