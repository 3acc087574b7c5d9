/*
 * Contract for wrapping a paginated WPF document in a DocumentViewer control.
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace GarlaTro.Infrastructure.Printing
{
	interface IDocumentViewerFactory
	{
		#region Methods

		DocumentViewer Create(IDocumentPaginatorSource document);
		#endregion
	}
}
