/*
 * Backs a message-box style dialog by copying a UserMessage into bindable properties for the
 * window title, message text, button labels, icon and links. Two commands close the dialog. The
 * constructor wires both commands and then calls ApplyUserMessage, which can be called again later
 * to show a new message in the same dialog. Most properties raise OnPropertyChanged only when
 * their value changes. The window-level values are kept in plain fields read through overrides,
 * and each apply ends by raising ViewModelUpdated.
 */
using System.Linq;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox
{
    /// <summary>
    /// View model for the <see cref="FeedbackView"/>.
    /// </summary>
    [ManualRegistration]
    public class FeedbackViewModel : DialogViewModelBase, IFeedbackViewModel
    {
        /// <summary>
        /// Turns a UserMessage into the links shown in the dialog; used on every ApplyUserMessage.
        /// </summary>
        private readonly IFeedbackViewLinkFactory _feedbackLinksFactory;

        /// <summary>
        /// Window-level values are plain fields set by ApplyUserMessage and read through the
        /// overrides below without raising change notifications.
        /// </summary>
        private string _title;
        private bool _isTopMost;
        private bool _noCrossButton;
        private IFeedbackViewLink[] _feedbackViewLinks;
        private ICommand _primaryCommand;
        private ICommand _secondaryCommand;

        private string _messageTitle;
        private string _message;
        private string _primaryButtonText;
        private string _secondaryButtonText;
        private FeedbackIcon _icon;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check, even with no
        /// subscribers.
        /// </summary>
        public event System.Action ViewModelUpdated = () => { };


        public FeedbackViewModel(UserMessage userMessage, IFeedbackViewLinkFactory feedbackLinksFactory)
        {
            _feedbackLinksFactory = feedbackLinksFactory;

            // Created once here; ApplyUserMessage replaces only text, icon and links, not the
            // commands.
            PrimaryCommand = new ActionCommand(PrimaryExecute);
            SecondaryCommand = new ActionCommand(SecondayExecute);

            ApplyUserMessage(userMessage);
        }

        public IFeedbackViewLink[] FeedbackViewLinks
        {
            get { return _feedbackViewLinks; }
            private set
            {
                // Equals on arrays compares references, so each freshly built array from
                // ApplyUserMessage raises a change even with identical links.
                if (Equals(value, _feedbackViewLinks))
                    return;

                _feedbackViewLinks = value;
                OnPropertyChanged();
            }
        }

        public void ApplyUserMessage(UserMessage userMessage)
        {
            Log.DebugFormat("Applying user message: {0}.", userMessage);

            // A null userMessage fails here with a NullReferenceException.
            _title = userMessage.WindowTitle;
            MessageTitle = userMessage.MessageTitle;
            Message = userMessage.Message;
            PrimaryButtonText = userMessage.PrimaryButtonText;
            SecondaryButtonText = userMessage.SecondaryButtonText;
            Icon = userMessage.MessageBoxImage;
            _isTopMost = userMessage.IsTopMost;
            _noCrossButton = userMessage.NoCrossButton;
            // ToArray enumerates the factory result once, giving a fixed snapshot for binding.
            FeedbackViewLinks = _feedbackLinksFactory.GetLinksFor(userMessage).ToArray();


            Log.DebugFormat("{0}: applied user message: {1}.",Title, userMessage);

            // Raised after every field is set, so subscribers read the complete new state; during
            // construction only the empty default handler is attached.
            ViewModelUpdated();
        }

        public ICommand PrimaryCommand
        {
            get { return _primaryCommand; }
            private set
            {
                if (Equals(value, _primaryCommand))
                    return;

                _primaryCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand SecondaryCommand
        {
            get { return _secondaryCommand; }
            private set
            {
                if (Equals(value, _secondaryCommand))
                    return;

                _secondaryCommand = value;
                OnPropertyChanged();
            }
        }


        public override string Title
        {
            get { return _title; }
        }

        public override bool IsTopMost
        {
            get { return _isTopMost; }
        }

        /// <summary>
        /// NoCrossButton true gives WindowButtons.None, false gives WindowButtons.Close.
        /// </summary>
        public override WindowButtons WindowButtons
        {
            get { return _noCrossButton ? WindowButtons.None : WindowButtons.Close; }
        }

        /// <summary>
        /// String setters compare with ==, which for strings is value equality, so reapplying the
        /// same text raises nothing.
        /// </summary>
        public string MessageTitle
        {
            get { return _messageTitle; }
            private set
            {
                if (value == _messageTitle) return;
                _messageTitle = value;
                OnPropertyChanged();
            }
        }

        public string Message
        {
            get { return _message; }
            private set
            {
                if (value == _message) return;
                _message = value;
                OnPropertyChanged();
            }
        }

        public string PrimaryButtonText
        {
            get { return _primaryButtonText; }
            private set
            {
                if (value == _primaryButtonText) return;
                _primaryButtonText = value;
                OnPropertyChanged();
            }
        }

        public string SecondaryButtonText
        {
            get { return _secondaryButtonText; }
            private set
            {
                if (value == _secondaryButtonText) return;
                _secondaryButtonText = value;
                OnPropertyChanged();
            }
        }

        public FeedbackIcon Icon
        {
            get { return _icon; }
            private set
            {
                if (value == _icon) return;
                _icon = value;
                OnPropertyChanged();
            }
        }

        // == command handling ==

        private void PrimaryExecute()
        {
            Log.DebugFormat("{0}: user clicked primary button.", Title);
            // Passes true to the base Close, while the secondary button passes false.
            Close(true);
        }

        private void SecondayExecute()
        {
            Log.DebugFormat("{0}: user clicked secondary button.", Title);
            Close(false);
        }

        /// <summary>
        /// Fixed regardless of the applied message.
        /// </summary>
        public override Theme Theme { get { return Theme.Light; } }

        /// <summary>
        /// Includes only the three text fields, not button texts, icon or links.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Title: {0}, MessageTitle: {1}, Message: {2}", Title, MessageTitle, Message);
        }
    }
}
