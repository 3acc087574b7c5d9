using System.Globalization;

namespace BrariVan.Infrastructure.Contracts {
	public class FileSaveDialogOptions {

		/// <summary>
		/// Null arguments become empty strings, so both properties are never null after
		/// construction.
		/// </summary>
		public FileSaveDialogOptions(string filter, string defaultExtenson)
		{
			Filter = filter ?? string.Empty;
			DefaultExtension = defaultExtenson ?? string.Empty;
		}

		// Gets the current file name filter string, which determines the choices
		// that appear in the "Save as file type" or "Files of type" box in the dialog box.
		public string Filter { get; private set; }

		// Gets the default file name extension, without the dot.
		public string DefaultExtension { get; private set; }

		/// <summary>
		/// Invariant culture keeps the text identical across locales; only the two settings are
		/// shown.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Filter = {0}; DefautlExtension = {1}", Filter, DefaultExtension);
		}
	}
}
