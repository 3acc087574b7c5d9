/*
 * Property-changed contract that pairs a parameterless Close method with a ClosePopup event.
 */
using System;
using System.ComponentModel;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IClosePopup : INotifyPropertyChanged
	{
		event Action ClosePopup;
		void Close();
	}
}
