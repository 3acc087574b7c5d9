/*
 * Sets every item in the command parameter to the opposite of what AreAllChecked reports, toggling
 * a whole list at once.
 */
using System;
using System.Linq;

namespace BrariVan.Controls
{
	#region Using Directives

	using System.Windows.Input;

	#endregion

	public class ToggleAllCommand : ICommand
	{
		/// <summary>
		/// CanExecute never changes, so handlers are not stored.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add { }
			remove { }
		}

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			var checkableItems = ((System.Collections.IEnumerable)parameter).Cast<ICheckableItem>();
			var areAllChecked = checkableItems.AreAllChecked();

			foreach (var item in checkableItems)
			{
				item.IsChecked = !areAllChecked;
			}
		}
	}
}
