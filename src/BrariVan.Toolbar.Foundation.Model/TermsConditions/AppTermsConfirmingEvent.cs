using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
	/// <summary>
	/// Carries the launch message, term document and view model id for a terms confirmation.
	/// </summary>
	public class AppTermsConfirmingEvent
	{
        /// Launch message for the application for which the terms are being confirmed.
        public ILaunchMessage LaunchMessage { get; }
        public ITermDoc TermDoc { get; }
        public string ViewModelId { get;  }

        public AppTermsConfirmingEvent(ILaunchMessage launchMessage, ITermDoc termDoc, string viewModelId)
        {
            LaunchMessage = launchMessage;
            TermDoc = termDoc;
            ViewModelId = viewModelId;
        }
	}
}
