/*
 * Reports the outcome of a save dialog. A null path is stored as empty, and an empty path means
 * the save did not succeed.
 */
namespace BrariVan.Infrastructure.Contracts {

	public class FileSaveResult
	{
		public FileSaveResult(string filePath)
		{
			FilePath = filePath ?? string.Empty;
		}


		/// <summary>
		/// FilePath of File that Was Saved
		/// </summary>
		public string FilePath { get; private set; }

		public bool Success => !string.IsNullOrEmpty(FilePath);

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Success = {0}; FilePath = {1}", Success, FilePath);
		}

		/// <summary>
		/// Built from null, so FilePath is empty and Success is false.
		/// </summary>
		public readonly static FileSaveResult EmptyResult = new FileSaveResult(null);

	}
}
