using System.Globalization;

namespace BrariVan.Infrastructure.Contracts {
	/// <summary>
	/// Every option is nullable, so null can mean "leave the dialog's own default" rather than
	/// forcing true or false. Being a struct, a default instance has all flags null and all strings
	/// null. Copies are independent, so changing a passed copy does not reach the caller.
	/// </summary>
	public struct FileDialogOptions{

		//
		// Summary:
		//     Gets or sets a value indicating whether the dialog box automatically adds an
		//     extension to a file name if the user omits the extension.
		public bool? AddExtension;
		//
		// Summary:
		//     Gets or sets a value indicating whether the dialog box displays a warning if
		//     the user specifies a file name that does not exist.
		public bool? CheckFileExists;
		//
		// Summary:
		//     Gets or sets a value indicating whether the dialog box displays a warning if
		//     the user specifies a path that does not exist.
		public bool? CheckPathExists;
		//
		// Summary:
		//     Gets or sets a value indicating whether a Shell link (.lnk file) is returned
		//     or is dereferenced.
		public bool? DereferenceLinks;
		//
		// Summary:
		//     Gets or sets a value indicating whether the dialog box accepts only valid Win32
		//     file names.
		public bool? ValidateNames;


		// Summary:
		//     Gets or sets the file dialog box title.
		public string Title;
		//
		// Summary:
		//     Gets or sets a string containing the full path of the file selected in a file
		//     dialog box.
		public string FileName;
		//
		// Summary:
		//     Gets or sets the initial directory displayed by the file dialog box.
		public string InitialDirectory;
		//
		// Summary:
		//     Gets or sets the index of the filter currently selected in the file dialog box.
		public int? FilterIndex;
		//
		// Summary:
		//     Gets or sets the current file name filter string, which determines the choices
		//     that appear in the "Save as file type" or "Files of type" box in the dialog box.
		public string Filter;
		//
		// Summary:
		//     Gets or sets the default file name extension, without the dot.
		public string DefaultExtension;

		//
		// Summary:
		//     Returns a string that represents the information.
		//
		// Returns:
		//     A string that represents the information in the object.
		public override string ToString()
		{
			// Only Filter and DefaultExtension are written; titles, paths and flags stay out of
			// the text. Invariant culture keeps the output the same on every machine locale.
			return string.Format(CultureInfo.InvariantCulture, "Filter = {0}; DefaultExtension = {1}", 
				Filter, DefaultExtension);
		}
	}
}
