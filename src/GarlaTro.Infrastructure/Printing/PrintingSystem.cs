/*
 * Prints a WPF FlowDocument on a separately obtained UI thread. The document is serialized to
 * bytes on its own dispatcher, then deserialized and sent to a printer service on that other
 * thread. PrintAsync chains three steps: getting the thread, running a PrintTask on it, and a
 * final step that closes the thread and reports failures through the exception handling strategy.
 * The returned task yields true on success and false when a failure was handled.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Documents;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Infrastructure.Contracts.Printing;
using GarlaTro.Contracts;
using GarlaTro.UI.Contracts;

namespace GarlaTro.Infrastructure.Printing
{
	internal sealed class PrintingSystem :
		IPrintingSystem
	{
		private readonly IFactory<PrintingSettings, IPrinterService> _printerFactory;
		private readonly IReportSerializer _serializer;
		private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
		private readonly IFactory<Task<IUiThread>> _uiThreadFactory;
		private readonly TaskScheduler _scheduler;

		public PrintingSystem(
			IReportSerializer serializer,
			IFactory<PrintingSettings, IPrinterService> printerFactory,
			IExceptionHandlingStrategy exceptionHandlingStrategy,
			IFactory<Task<IUiThread>> uiThreadFactory,
			TaskScheduler scheduler)
		{
			Guard.ArgumentIsNotNull(serializer, "serializer");
			Guard.ArgumentIsNotNull(exceptionHandlingStrategy, "exceptionHandlingStrategy");
			Guard.ArgumentIsNotNull(printerFactory, "printerFactory");
			Guard.ArgumentIsNotNull(uiThreadFactory, "uiThreadFactory");
			Guard.ArgumentIsNotNull(scheduler, "scheduler");
			_serializer = serializer;
			_printerFactory = printerFactory;
			_exceptionHandlingStrategy = exceptionHandlingStrategy;
			_uiThreadFactory = uiThreadFactory;
			_scheduler = scheduler;
		}

		public Task<bool> PrintAsync(
			string documentTitle,
			FlowDocument document,
			PrintingSettings settings)
		{
			Guard.ArgumentIsNotEmpty(documentTitle, "documentTitle");
			Guard.ArgumentIsNotNull(document, "document");
			Guard.ArgumentIsNotNull(settings, "settings");

			// The UI thread is requested before the PrintTask is built, and the final continuation
			// reads uiThreadTask directly to tell whether getting the thread failed.
			var uiThreadTask = _uiThreadFactory.Create();
			var printTask = new PrintTask(this, documentTitle, document, settings);

			return uiThreadTask
					.ContinueWith(task => printTask.ExecuteAsync(task.Result.TaskFactory), _scheduler).Unwrap(_scheduler)
					.ContinueWith(task =>
						{
							// If getting the UI thread faulted, reading task.Result in the
							// previous step also faulted the print task, so both exceptions are
							// set. Only the UI thread's inner exception is reported, and there is
							// no thread to close.
							if ((uiThreadTask.Exception != null) && (task.Exception != null))
							{
								this._exceptionHandlingStrategy.HandleOrRethrow(uiThreadTask.Exception.InnerException);
								return false;
							}
							// Closing is started but not awaited, so the result does not wait for
							// the thread to shut down.
							uiThreadTask.Result.CloseAsync();
							if (task.Exception != null)
							{
								this._exceptionHandlingStrategy.HandleOrRethrow(task.Exception.InnerException);
								return false;
							}
							return true;
						}, _scheduler);
		}

		private sealed class PrintTask
		{
			/// <summary>
			/// A new id for each print. It is passed to both Serialize and Deserialize so the two
			/// calls refer to the same report.
			/// </summary>
			private readonly Guid _documentId;
			private readonly PrintingSystem _owner;
			private readonly FlowDocument _document;
			private readonly string _documentTitle;
			private readonly PrintingSettings _settings;

			public PrintTask(
				PrintingSystem owner,
				string documentTitle,
				FlowDocument document,
				PrintingSettings settings)
			{
				_owner = owner;
				_documentTitle = documentTitle;
				_document = document;
				_settings = settings;
				_documentId = Guid.NewGuid();
			}

			public Task ExecuteAsync(TaskFactory taskFactory)
			{
				// FlowDocument is bound to its dispatcher, so serialization runs synchronously on
				// the thread that owns it before any work moves to the other UI thread.
				var documentBytes = this._document.Dispatcher.Invoke(this.SerializeDocument);
				return taskFactory.StartNew(() => this.Print(documentBytes));
			}

			private byte[] SerializeDocument()
			{
				return _owner._serializer.Serialize(_documentId, this._document);
			}

			private void Print(byte[] documentBytes)
			{
				// Deserializing yields a new document created inside the task started on the
				// printing thread's factory. The using block disposes it once PrintDocument
				// returns.
				using (var deserializedDocument = this._owner._serializer.Deserialize(_documentId, documentBytes))
				{
					_owner._printerFactory.Create(_settings)
					                                    .PrintDocument(
						                                    deserializedDocument.Document.DocumentPaginator,
						                                    _documentTitle);
				}
			}
		}
	}
}
