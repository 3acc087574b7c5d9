/*
 * Property-changed contract whose Close takes a nullable bool result; CloseObservable carries
 * nullable bool values.
 */
using System;
using System.ComponentModel;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface ICloseDialog : INotifyPropertyChanged
	{
		IObservable<bool?> CloseObservable { get; }
		void Close(bool? result);
	}
}
