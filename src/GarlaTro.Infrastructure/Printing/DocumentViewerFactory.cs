using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using BrariVan.Common;
using GarlaTro.Contracts;

namespace GarlaTro.Infrastructure.Printing
{
	/// <summary>
	/// Makes the viewer on the UI scheduler, since a DocumentViewer belongs to the thread that
	/// creates it; a failure goes to the exception strategy and yields no viewer.
	/// </summary>
	internal sealed class DocumentViewerFactory :
		IDocumentViewerFactory
	{
		private readonly TaskScheduler _uiScheduler;
		private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;

		public DocumentViewerFactory(TaskScheduler uiScheduler, IExceptionHandlingStrategy exceptionHandlingStrategy)
		{
			Guard.ArgumentIsNotNull(uiScheduler, "uiScheduler");
			Guard.ArgumentIsNotNull(exceptionHandlingStrategy, "exceptionHandlingStrategy");
			_uiScheduler = uiScheduler;
			_exceptionHandlingStrategy = exceptionHandlingStrategy;
		}

		public DocumentViewer Create(IDocumentPaginatorSource document)
		{
			Guard.ArgumentIsNotNull(document, "document");
			try
			{
				// Called on the UI thread (the report publisher's UI task factory), the UI
				// scheduler runs the task inline while it is waited for.
				return Task.Factory.StartNew(() => new DocumentViewer { Document = document }, CancellationToken.None, TaskCreationOptions.None, _uiScheduler).Result;
			}
			catch (Exception e)
			{
				_exceptionHandlingStrategy.HandleOrRethrow(e);
				return null;
			}
		}
	}
}
