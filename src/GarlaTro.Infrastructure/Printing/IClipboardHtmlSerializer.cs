/*
 * Contract for turning a WPF FlowDocument into an HTML string for clipboard use.
 */
using System.Windows.Documents;

namespace GarlaTro.Infrastructure.Printing
{
	interface IClipboardHtmlSerializer
	{
		#region Methods

		string SerializeToHtml(FlowDocument document);
		#endregion
	}
}
