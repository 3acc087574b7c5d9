/*
 * Publishes a FlowDocument report either to the clipboard or as a print preview shown in a UI
 * component. For the default route, the report is round-tripped through serialization and shown in
 * a DocumentViewer hosted by a title controller from the prerequisite repository. The deserialized
 * document is kept alive until that controller is destroyed. UI work starts on the UI task
 * factory, continuations run on the background scheduler, and errors go to the exception handling
 * strategy.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Infrastructure.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Prerequisites;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.MetadataProviders;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Infrastructure.Printing
{
	internal class ReportPublisherService :
		IReportService
	{
		private readonly IReportSerializer _reportSerializer;
		private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
		private readonly TaskFactory _uiTaskFactory;
		private readonly IDocumentViewerFactory _documentViewerFactory;
		private readonly IPrerequisiteRepository _prerequisiteRepository;
		private readonly TaskScheduler _backgroundTaskScheduler;

		[SuppressMessage("ReSharper", "PrivateFieldCanBeConvertedToLocalVariable")]
		private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");

		public ReportPublisherService(
			IReportSerializer reportSerializer,
			IExceptionHandlingStrategy exceptionHandlingStrategy,
			IDocumentViewerFactory documentViewerFactory,
			IPrerequisiteRepository prerequisiteRepository,
			TaskScheduler backgroundTaskScheduler,
			TaskFactory uiTaskFactory)
		{
			Guard.ArgumentIsNotNull(reportSerializer, "reportSerializer");
			Guard.ArgumentIsNotNull(uiTaskFactory, "uiTaskFactory");
			Guard.ArgumentIsNotNull(prerequisiteRepository, "prerequisiteRepository");
			Guard.ArgumentIsNotNull(exceptionHandlingStrategy, "exceptionHandlingStrategy");
			_reportSerializer = reportSerializer;
			_exceptionHandlingStrategy = exceptionHandlingStrategy;
			_documentViewerFactory = documentViewerFactory;
			_prerequisiteRepository = prerequisiteRepository;
			_backgroundTaskScheduler = backgroundTaskScheduler;
			_uiTaskFactory = uiTaskFactory;
		}

		public Task PublishReportAsync(string reportTitle, FlowDocument report, ReportPublisherType publisherType)
		{
			Guard.ArgumentIsNotNull(reportTitle, "reportTitle");
			Guard.ArgumentIsNotNull(report, "report");
			// Clipboard copies at once on the UI thread. Default returns a task that completes
			// only after the preview is destroyed. Any other type does nothing and returns an
			// already completed task.
			switch (publisherType)
			{
				case ReportPublisherType.Clipboard:
					return _uiTaskFactory.StartNew(() => this._reportSerializer.SerializeToClipboard(Guid.NewGuid(), report));
				case ReportPublisherType.Default:
					return _uiTaskFactory.StartNew(() => this.PublishReportEventHandler(reportTitle, report)).Unwrap(_backgroundTaskScheduler);
				default:
					return ThreadingExtensions.TrueTask;
			}
		}

		public void PublishReport(Action<bool> callback, string reportTitle, FlowDocument report, ReportPublisherType publisherType)
		{
			this.PublishReportAsync(reportTitle, report, publisherType)
			    .ContinueWith(t =>
				    {
					    // The callback is told whether publishing completed successfully.
					    bool succeeded = t.Status == TaskStatus.RanToCompletion;
					    // The whole AggregateException is handed over, not its inner exception. A
					    // cancelled task carries no exception, so it reaches the callback as false
					    // without any handling.
					    if (t.Exception != null)
					    {
							this._exceptionHandlingStrategy.HandleOrRethrow(t.Exception);
					    }
					    // The callback may be null. It runs on the UI scheduler after any
					    // exception handling.
					    if (callback != null)
					    {
						    callback(succeeded);
					    }
				    },
				    _uiTaskFactory.Scheduler);
		}

		/// <summary>
		/// Failures thrown synchronously while preparing the preview are handled here and turned
		/// into a completed task. The caller therefore sees a normal completion unless the strategy
		/// rethrows.
		/// </summary>
		private Task PublishReportEventHandler(string reportTitle, FlowDocument reportDoc)
		{
			try
			{
				return Print(reportTitle, reportDoc);
			}
			catch (Exception ex)
			{
				this._exceptionHandlingStrategy.HandleOrRethrow(ex);
			}
			return ThreadingExtensions.TrueTask;
		}

		private Task Print(string reportTitle, FlowDocument reportDoc)
		{
			var correlationId = Guid.NewGuid();
			IDeserializedFixedDocument document = null;
			DocumentViewer documentViewer = null;
			try
			{
				// Serializing and then deserializing under one correlation id turns the flow
				// document into a fixed document that the DocumentViewer can display.
				document = this._reportSerializer.Deserialize(correlationId, this._reportSerializer.Serialize(correlationId, reportDoc));
				documentViewer = _documentViewerFactory.Create(document.Document);
			}
			catch (Exception)
			{
				// If the viewer cannot be created, the document would never reach the disposal at
				// the end of the chain, so it is released here before rethrowing.
				if (document != null)
				{
					document.Dispose();
				}
				throw;
			}

			// The prerequisite resolves to a factory that builds an ITitleController for a
			// DocumentViewer under the print preview key. The lambda maps every viewer to that
			// same key.
			return _prerequisiteRepository
				.GetValueAsync(new UniqueByParameterUiFactoryPrerequisite<ITitleController, DocumentViewer>(
				                             InfrastructureUiMetadataProvider.PrintPreviewKey, (value) => InfrastructureUiMetadataProvider.PrintPreviewKey))
					    .ContinueWith(t =>
						    {
							    DocumentViewer currentDocumentViewer = documentViewer;
							    var result = t.Result;
							    return result.CreateAsync(currentDocumentViewer).ContinueSynchronouslyWith(
									(titleControllerTask) =>
											{
												// The title is set as soon as the controller exists,
												// before the chain starts waiting for it to be
												// destroyed.
												titleControllerTask.Result.Title = reportTitle;
												return titleControllerTask.Result;
											}, _backgroundTaskScheduler);
						    }, this._backgroundTaskScheduler).Unwrap(this._backgroundTaskScheduler)
					.ContinueWith(t => this.WaitDestroyed(t.Result), this._backgroundTaskScheduler).Unwrap(this._backgroundTaskScheduler)
					.ContinueWith(
						t =>
							{
								// A fault from any earlier step flows here, because each step
								// reads t.Result. The document is disposed only once the preview
								// has been destroyed or the chain has failed.
								if (t.Exception != null)
								{
									this._exceptionHandlingStrategy.HandleOrRethrow(t.Exception);
								}
								document.Dispose();
							}, this._backgroundTaskScheduler);
		}

		[SuppressMessage("ReSharper", "AccessToDisposedClosure")]
		private Task WaitDestroyed(IController controller)
		{
			// Completes when the controller is destroyed. StartWith emits the current IsDestroyed
			// value, so an already destroyed controller finishes at once. Later Destroyed events
			// map to true, and FirstAsync takes the first true value.
			return
				Observable.FromEventPattern<EventHandler, EventArgs>(
					handler => (s, e) => handler(s, e),
					ev => controller.Destroyed += ev,
					ev => controller.Destroyed -= ev).Select(u => true).
					StartWith(controller.IsDestroyed).
					Where(isDestroyed => isDestroyed).FirstAsync().ToTask();
		}
	}
}
