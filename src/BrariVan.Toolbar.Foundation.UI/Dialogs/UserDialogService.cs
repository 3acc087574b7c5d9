/*
 * Asks the user for a save file name, suggesting the given name and filtering on its extension.
 */
using System.IO;
using BrariVan.Toolbar.UI.Services.DialogServices;
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public class UserDialogService : IUserDialogService
	{
		public bool? ChoseNewFileName(string desiredFileName, out string chosenFileName)
		{
			// For "terms.pdf" the filter becomes "*.pdf|*.pdf|All Files|*.*".
			var saveFileDialog = new SaveFileDialog
			{
				FileName = desiredFileName,
				Filter = $"*{Path.GetExtension(desiredFileName)}|*{Path.GetExtension(desiredFileName)}|All Files|*.*",
				AddExtension = true
			};

			var decision = saveFileDialog.ShowDialog();

			// The name is assigned even when the dialog is cancelled, so callers must check that
			// the returned value is true.
			chosenFileName = saveFileDialog.FileName;
			return decision;
		}
	}
}
