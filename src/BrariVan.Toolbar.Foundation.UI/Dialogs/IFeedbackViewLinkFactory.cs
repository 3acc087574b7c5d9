/*
 * Contract that produces the sequence of feedback links for a given UserMessage.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IFeedbackViewLinkFactory
	{
		IEnumerable<IFeedbackViewLink> GetLinksFor(UserMessage message);
	}
}
