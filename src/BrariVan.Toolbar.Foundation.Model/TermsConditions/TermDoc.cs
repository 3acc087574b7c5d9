/*
 * Turns downloaded term content into term documents on disk. TermDocFactory.Create writes the
 * bytes to a file in a unique temporary directory, then wraps that file's path and the term
 * version id in a TermDoc. TermDocInfo supplies the version id and the file extension. The
 * directories provider and the file system come from their factory delegates, which are invoked on
 * each save instead of being resolved once in the constructor.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
	internal class TermDoc : ITermDoc
	{
		private string _documentPath;

		public TermDoc(int termVersionId, string documentUrl)
		{
			// The path is required, but the version id is taken as given, with no range check.
			Argument.RequireNotNull(documentUrl, "documentUrl");

			TermVersionId = termVersionId;
			_documentPath = documentUrl;

		}

		public int TermVersionId { get; }

		public string DocumentPath
		{
			get { return _documentPath; }

		}

		public override string ToString()
		{
			return $"{nameof(TermVersionId)}: {TermVersionId}, {nameof(DocumentPath)}: {DocumentPath}";
		}
	}

	internal class TermDocFactory : ITermDocFactory
	{
		private readonly Func<IToolbarDirectoriesProvider> _toolbarDirectoriesProviderFactory;
		private readonly Func<Foundation.IO.IFileSystem> _fileSystemFactory;

		public TermDocFactory(Func<IToolbarDirectoriesProvider> toolbarDirectoriesProviderFactory,  Func<Foundation.IO.IFileSystem> fileSystemFactory)
		{
			Argument.RequireNotNull(fileSystemFactory, nameof(fileSystemFactory));
			Argument.RequireNotNull(toolbarDirectoriesProviderFactory, nameof(toolbarDirectoriesProviderFactory));
			_toolbarDirectoriesProviderFactory = toolbarDirectoriesProviderFactory;
			_fileSystemFactory = fileSystemFactory;
		}
		public ITermDoc Create(TermDocInfo termDocInfo, byte[] termsContent)
		{
			Argument.RequireNotNull(termsContent, nameof(termsContent));

			var filePath = SaveTermDocument(termDocInfo.TermVersionId, termDocInfo.TermDocType, termsContent);

			return new TermDoc(termDocInfo.TermVersionId, filePath);
		}

		private string SaveTermDocument(int termVersionId, string termDocType, byte[] termsContent)
		{
			Argument.RequireNotNull(termsContent, nameof(termsContent));
			Argument.RequireNotNullOrEmpty(termDocType, nameof(termDocType));

			var fileSystem = _fileSystemFactory();
			var termsPath = _toolbarDirectoriesProviderFactory().GetUniqueTempDirectoryPath();

			// For example, version 42 with type "pdf" gives "terms42.pdf"; the type becomes the
			// extension as it stands, after the added dot.
			var fileName = "terms" + termVersionId + "." + termDocType;
			var filePath = System.IO.Path.Combine(termsPath, fileName);

			fileSystem.WriteAllBytes(filePath, termsContent);

			return filePath;
		}
	}
	/// <summary>
	/// A default-constructed value has a null TermDocType, which SaveTermDocument rejects before
	/// writing anything.
	/// </summary>
	public struct TermDocInfo
	{
		public TermDocInfo(int termVersionId, string termDocType)
		{
			TermVersionId = termVersionId;
			TermDocType = termDocType;
		}

		public int TermVersionId { get; }
		public string TermDocType { get; }
	}
}
