/*
 * Represents one link in a feedback dialog: its text, its icon and a command that logs the click
 * and then passes the dialog view model to the openLink callback. Hidden lets the view show or
 * hide the link, and it notifies only on a real change.
 */
using System;
using System.Windows.Media;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    public class FeedbackLinkViewModel : NotifyPropertyChanged, IFeedbackViewLink
    {
        private static readonly ILog Log = LogManager.GetLogger<FeedbackLinkViewModel>();

        private bool _hidden;

        public FeedbackLinkViewModel(string linkText, ImageSource imageSource, Action<IFeedbackViewModel> openLink)
        {
            LinkText = linkText;
            ImageSource = imageSource;

            // The command parameter is the dialog's view model. It must not be null, because its
            // Title is read for logging before openLink runs.
            OpenLinkCommand = new ActionCommand<IFeedbackViewModel>(f =>
            {
                Log.DebugFormat("{0}: user clicked '{1}' link.", f.Title, linkText);
                openLink(f);
            });
        }

        public string LinkText { get; }

        public ImageSource ImageSource { get; }

        public ICommand<IFeedbackViewModel> OpenLinkCommand { get; }

        public bool Hidden
        {
            get { return _hidden; }
            set
            {
                if (value == _hidden)
                {
                    return;
                }

                _hidden = value;
                OnPropertyChanged();
            }
        }
    }
}
