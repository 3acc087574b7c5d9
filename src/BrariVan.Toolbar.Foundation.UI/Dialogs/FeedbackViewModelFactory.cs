/*
 * Creates feedback dialog view models and remembers the most recently created one, so that
 * GetCurrent can return it until that dialog closes.
 */
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Common;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	internal class FeedbackViewModelFactory : IFeedbackViewModelFactory
	{
		private readonly IFeedbackViewLinkFactory _feedbackViewLinksFactory;
		private FeedbackViewModel _feedbackViewModel;

		public FeedbackViewModelFactory(IFeedbackViewLinkFactory feedbackViewLinksFactory)
		{
			_feedbackViewLinksFactory = feedbackViewLinksFactory;
		}

		public IFeedbackViewModel Create(UserMessage userMessage)
		{
			_feedbackViewModel = new FeedbackViewModel(userMessage, _feedbackViewLinksFactory);
			// When the dialog's close observable emits, OnClosing clears the remembered view
			// model, so GetCurrent returns null afterwards.
			_feedbackViewModel.CloseObservable.Subscribe(OnClosing); 
			return _feedbackViewModel;
		}

		public IFeedbackViewModel GetCurrent()
		{
			return _feedbackViewModel;
		}

		private void OnClosing()
		{
			_feedbackViewModel = null;
		}
	}
}
