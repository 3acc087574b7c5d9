namespace BrariVan.Infrastructure.Contracts {
	/// <summary>
	/// A narrower save-only contract than IFileDialogService. Its options carry only filter and
	/// extension, and its result is a class with an EmptyResult instance.
	/// </summary>
	public interface IFileSaveDialogService
	{
		/// <summary>
		/// To Open the File Save Dialog
		/// </summary>
		/// <param name="dialogOptions">
		/// FileSaveDialogOptions returns <c>:Filter , DefaultExtension.</c>
		/// </param>
		/// <returns>
		/// FileSaveResult returns <c>:Success , File path of the File saved.</c>
		/// </returns>
		FileSaveResult OpenFileSaveDialog(FileSaveDialogOptions dialogOptions);
	}
}
