/*
 * Property-changed contract with paired Hide and Unhide methods and matching HidePopup and
 * UnhidePopup events.
 */
using System;
using System.ComponentModel;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IHidePopup : INotifyPropertyChanged
	{
		event Action HidePopup;
		void Hide();

		event Action UnhidePopup;
		void Unhide();
	}
}
