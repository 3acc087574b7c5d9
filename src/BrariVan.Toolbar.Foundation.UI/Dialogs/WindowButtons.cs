using System;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	/// <summary>
	/// Values are bit flags that combine; All is 7, meaning Minimize, Maximize and Close together.
	/// Title (not in All) puts the dialog in the taskbar.
	/// </summary>
	[Flags]
	[PublicAPI]
	public enum WindowButtons { None = 0, Minimize = 1 << 0, Maximize = 1 << 1, Close = 1 << 2, All = Minimize | Maximize | Close, Title = 1 << 3 }
}
