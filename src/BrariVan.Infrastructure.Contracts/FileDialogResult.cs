namespace BrariVan.Infrastructure.Contracts {
	public struct FileDialogResult{

		public FileDialogResult(string filePath)
		{
			// Null is stored as empty, so Success needs only one check.
			FilePath = filePath ?? string.Empty;
		}
		/// <summary>
		/// True only for a non-empty path; a cancelled dialog gives false. A
		/// default(FileDialogResult) also gives false, since its null path counts as empty.
		/// </summary>
		public bool Success => !string.IsNullOrEmpty(FilePath);

		public string FilePath;
		//
		// Summary:
		//     Returns a string that represents the information.
		//
		// Returns:
		//     A string that represents the information in the object.
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"Success = {0}; FilePath = {1}" ,Success,FilePath);
		}

		/// <summary>
		/// Shared failure value; Success is false because the path is empty.
		/// </summary>
		public readonly static FileDialogResult EmptyResult = new FileDialogResult(null);
	}
}
