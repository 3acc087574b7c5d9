using System;
using System.IO;
using System.IO.Packaging;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using BrariVan.Common;

namespace GarlaTro.Infrastructure.Printing
{
	/// <summary>
	/// Opens the bytes of a serialized report as an XPS package registered under the report's
	/// pack URI, and gives its fixed document; disposing unregisters and closes the package.
	/// </summary>
	internal sealed class DeserializedFixedDocument : IDeserializedFixedDocument
	{
		private readonly Uri _reportUri;
		private readonly Package _package;
		private readonly XpsDocument _document;

		public DeserializedFixedDocument(byte[] reportData, Uri reportUri)
		{
			Guard.ArgumentIsNotNull(reportData, "reportData");
			Guard.ArgumentIsNotNull(reportUri, "reportUri");

			_reportUri = reportUri;
			_package = Package.Open(new MemoryStream(reportData), FileMode.Open, FileAccess.Read);

			// A package left under the same URI is replaced, as the serializing side does.
			PackageStore.RemovePackage(_reportUri);
			PackageStore.AddPackage(_reportUri, _package);

			_document = new XpsDocument(_package, CompressionOption.Maximum, _reportUri.AbsoluteUri);
			Document = _document.GetFixedDocumentSequence();
		}

		public IDocumentPaginatorSource Document { get; private set; }

		public void Dispose()
		{
			_document.Close();
			PackageStore.RemovePackage(_reportUri);
			_package.Close();
		}
	}
}
