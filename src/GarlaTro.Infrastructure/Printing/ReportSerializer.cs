/*
 * Converts WPF documents to in-memory XPS bytes, rebuilds fixed documents from those bytes, and
 * copies flow documents to the clipboard as text and HTML. A correlation id becomes a pack URI,
 * and the package is registered under it in PackageStore while XPS is written. Serializing and
 * deserializing with the same id therefore use the same URI.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using BrariVan.Common;
using BrariVan.Infrastructure.Contracts;

namespace GarlaTro.Infrastructure.Printing
{
	internal sealed class ReportSerializer :
		IReportSerializer
	{
		private const string ReportUriTemplate = "pack://report_{0}.xps";
		private readonly IClipboardManager _clipboardManager;
		private readonly IClipboardHtmlSerializer _htmlSerializer;

		public ReportSerializer(IClipboardManager clipboardManager, IClipboardHtmlSerializer htmlSerializer)
		{
			Guard.ArgumentIsNotNull(clipboardManager, "clipboardManager");
			Guard.ArgumentIsNotNull(htmlSerializer, "htmlSerializer");
			this._clipboardManager = clipboardManager;
			this._htmlSerializer = htmlSerializer;
		}

		public byte[] Serialize(Guid correlationId, IDocumentPaginatorSource report)
		{
			Guard.ArgumentIsNotNull(report, "report");
			// Report does all its work in its constructor; disposing it only removes the store
			// registration.
			using (var preview = new Report(correlationId, report))
			{
				return preview.Data;
			}
		}

		public IDeserializedFixedDocument Deserialize(Guid correlationId, byte[] reportData)
		{
			Guard.ArgumentIsNotNull(reportData, "reportData");
			var reportUri = GenerateUri(correlationId);
			return new DeserializedFixedDocument(reportData, reportUri);
		}


		public void SerializeToClipboard(Guid correlationId, FlowDocument report)
		{
			Guard.ArgumentIsNotNull(report, "report");
			using (new Report(correlationId, report))
			{
				var range = new TextRange(report.ContentStart, report.ContentEnd);
				var dataObject = new DataObject();

				// The range is saved as plain text into memory, decoded as UTF-8, and offered in
				// both the Text and UnicodeText formats.
				if (range.CanSave(DataFormats.Text))
				{
					var memoryStream = new MemoryStream();
					range.Save(memoryStream, DataFormats.Text);
					var textData = System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
					dataObject.SetText(textData, TextDataFormat.Text);
					dataObject.SetText(textData, TextDataFormat.UnicodeText);
				}

				// HTML is optional. An empty result adds nothing, and a serializer exception is
				// handled under the "SuppressedPolicy" name, so the plain text still reaches the
				// clipboard.
				try
				{
					var htmlData = this._htmlSerializer.SerializeToHtml(report);
					if (!string.IsNullOrEmpty(htmlData))
					{
						dataObject.SetText(htmlData, TextDataFormat.Html);
					}
				}
				catch (Exception ex)
				{
					ex.Handle("SuppressedPolicy");
				}
				this._clipboardManager.SetDataObject(dataObject);
			}
		}

		/// <summary>
		/// The Guid's 36-character form loses its four hyphens, leaving 32 hex digits inside the
		/// URI template.
		/// </summary>
		private static Uri GenerateUri(Guid correlationId)
		{
			return new Uri(string.Format(ReportUriTemplate, correlationId.ToString().Replace("-", string.Empty)));
		}


		private class Report : IDisposable
		{
			private readonly Uri _reportUri;

			public Report(Guid correlationId, IDocumentPaginatorSource report)
			{
				Guard.ArgumentIsNotNull(report, "report");
				var stream = new MemoryStream();
				using (var package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite))
				{
					this._reportUri = GenerateUri(correlationId);
					// Any registration left under the same URI is removed first, because
					// PackageStore.AddPackage rejects a URI that is already registered.
					PackageStore.RemovePackage(this._reportUri);
					PackageStore.AddPackage(this._reportUri, package);

					using (var document = new XpsDocument(package, CompressionOption.Maximum, this._reportUri.AbsoluteUri))
					{
						document.GetFixedDocumentSequence();
						// Invoking a no-op at SystemIdle priority blocks until the current
						// dispatcher has processed all higher-priority queued work, before the
						// document is saved.
						Dispatcher.CurrentDispatcher.Invoke(
							DispatcherPriority.SystemIdle,
							(DispatcherOperationCallback) (arg => null),
							null);
						using (
							var serializationManager = new XpsSerializationManager(new XpsPackagingPolicy(document), false))
						{
							var documentPaginator = report.DocumentPaginator;
							serializationManager.SaveAsXaml(documentPaginator);
						}
					}

					PackageStore.RemovePackage(this._reportUri);
				}

				// The bytes are read only after the package is disposed, so its parts have been
				// written out to the memory stream.
				this.Data = stream.ToArray();
			}

			public byte[] Data { get; private set; }

			public void Dispose()
			{
				PackageStore.RemovePackage(this._reportUri);
			}
		}
	}
}
