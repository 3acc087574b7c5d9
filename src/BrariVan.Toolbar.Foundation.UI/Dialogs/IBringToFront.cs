/*
 * Property-changed contract that pairs a BringToFront method with an OnBringToFront event.
 */
using System;
using System.ComponentModel;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IBringToFront : INotifyPropertyChanged
	{
		event Action OnBringToFront;
		void BringToFront();
	}
}
