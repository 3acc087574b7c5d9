/*
 * View model used as a flyout window's DataContext. It holds either user-choice content (a
 * description with action buttons) or generic content with its own actions. Each constructor sets
 * only one kind, and each Set method clears the other. Both content kinds report completion
 * through FlyoutContentComplete into SetFlyoutResult, and the close button sets Result to Close.
 * The Flyout window watches Result change notifications to finish its task and close. FlyoutClosed
 * detaches from whichever content is currently held.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Shapes;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.Flyout
{
    public class FlyoutViewModel : NotificationModel, IFlyoutViewModel
    {
        /// <summary>
        /// Used whenever windowWidth is null; FlyoutFactory applies WindowWidth to the window.
        /// </summary>
        private const int DefaultWindowWidth = 435;

        private string _actionText;
        private IFlyoutUserChoiceViewModel _flyoutUserChoiceContent;
        private IFlyoutContentWithActions _flyoutGenericContent;
        private bool _isCloseButtonVisible;
        private FlyoutResult _result;

        /// <summary>
        /// Shared setup for both public constructors: text, icon, close command and width.
        /// </summary>
        private FlyoutViewModel(string actionText, Shape icon, int? windowWidth)
        {
            ActionText = actionText;
            Icon = icon;
            // The close button produces FlyoutResult.Close instead of the Cancel that closing the
            // window without a result yields.
            CloseWindow = new DelegateCommand(() => Result = FlyoutResult.Close);
            WindowWidth = windowWidth ?? DefaultWindowWidth;
        }

        /// <summary>
        /// User-choice form. The close button is hidden, so the flyout ends through an action
        /// button or by losing activation.
        /// </summary>
        public FlyoutViewModel(string actionText, string description, Shape icon, IEnumerable<IFlyoutAction> actions, IFlyoutContent content = null, int? windowWidth = null)
            : this(actionText, icon, windowWidth)
        {
            FlyoutUserChoiceContent = new FlyoutUserChoiceViewModel(description, actions, content);
            FlyoutUserChoiceContent.FlyoutContentComplete += SetFlyoutResult;
            IsCloseButtonVisible = false;
        }

        /// <summary>
        /// Generic form. content may be null, in which case nothing is subscribed and only the
        /// close button or deactivation can end the flyout.
        /// </summary>
        public FlyoutViewModel(string actionText, Shape icon, IFlyoutContentWithActions content = null, int? windowWidth = null, bool isCloseButtonVisible = true)
            : this(actionText, icon, windowWidth)
        {
            FlyoutGenericContent = content;
            if (FlyoutGenericContent != null)
            {
                FlyoutGenericContent.FlyoutContentComplete += SetFlyoutResult;
            }
            IsCloseButtonVisible = isCloseButtonVisible;
        }

        /// <summary>
        /// Switches to user-choice content at runtime. It builds a fresh FlyoutUserChoiceViewModel,
        /// subscribes to it, drops the generic content and hides the close button.
        /// </summary>
        public void SetUserChoiceContent(IFlyoutContentModel contentModel)
        {
            ActionText = contentModel.ActionText;
            FlyoutUserChoiceContent = new FlyoutUserChoiceViewModel(contentModel.Description, contentModel.Actions, contentModel.Content);
            FlyoutUserChoiceContent.FlyoutContentComplete += SetFlyoutResult;
            FlyoutGenericContent = null;
            IsCloseButtonVisible = false;
        }

        /// <summary>
        /// Switches to generic content. It clears the user-choice content, subscribes only when the
        /// new content is non-null, and hides the close button.
        /// </summary>
        public void SetGenericContent(IFlyoutGenericContentModel contentModel)
        {
            ActionText = contentModel.ActionText;
            FlyoutUserChoiceContent = null;
            FlyoutGenericContent = contentModel.Content;
            if (FlyoutGenericContent != null)
            {
                FlyoutGenericContent.FlyoutContentComplete += SetFlyoutResult;
            }
            IsCloseButtonVisible = false;
        }

        /// <summary>
        /// Public because content completion events are wired straight to it; assigning Result is
        /// what the Flyout window reacts to.
        /// </summary>
        public void SetFlyoutResult(FlyoutResult result)
        {
            Result = result;
        }

        public int WindowWidth { get; private set; }

        

        public string ActionText
        {
            get { return _actionText;}
            private set { UpdateProperty(() => ActionText, ref _actionText, value); }
        }

        public bool IsCloseButtonVisible
        {
            get { return _isCloseButtonVisible; }
            private set { UpdateProperty(() => IsCloseButtonVisible, ref _isCloseButtonVisible, value); }
        }

        public Shape Icon { get; private set; }

        /// <summary>
        /// The Flyout observer listens for PropertyChanged on this property to complete its task
        /// and close the window.
        /// </summary>
        public FlyoutResult Result
        {
            get { return _result; }
            private set { UpdateProperty(() => Result, ref _result, value); }
        }

        public ICommand CloseWindow { get; private set; }

        public IFlyoutContentWithActions FlyoutGenericContent
        {
            get { return _flyoutGenericContent; }
            private set { UpdateProperty(() => FlyoutGenericContent, ref _flyoutGenericContent, value); }
        }

        public IFlyoutUserChoiceViewModel FlyoutUserChoiceContent
        {
            get { return _flyoutUserChoiceContent; }
            private set { UpdateProperty(() => FlyoutUserChoiceContent, ref _flyoutUserChoiceContent, value); }
        }

        /// <summary>
        /// Called by the Flyout when it loses activation, before it closes. It unsubscribes
        /// SetFlyoutResult from whichever content is currently held.
        /// </summary>
        public void FlyoutClosed()
        {
            if (_flyoutUserChoiceContent != null)
            {
                _flyoutUserChoiceContent.FlyoutContentComplete -= SetFlyoutResult;
            }
            if (_flyoutGenericContent != null)
            {
                _flyoutGenericContent.FlyoutContentComplete -= SetFlyoutResult;
            }
        }
    }

    /// <summary>
    /// Parameterless subclass with fixed sample text and actions. All three actions map to
    /// FlyoutResult.Cancel, so each has IsCancel true, "Don't Save" sits in the secondary group and
    /// "Save" is primary.
    /// </summary>
    public class FlyoutViewModelStub : FlyoutViewModel
    {
        public FlyoutViewModelStub()
            : base("Closing all applications of Autobahn",
                "You are about to close all active applications. How do you want to proceed?", null,
                new IFlyoutAction[]
                {
                    new FlyoutAction("Don't Save", FlyoutResult.Cancel, isMainGroup: false),
                    new FlyoutAction("Cancel", FlyoutResult.Cancel),
                    new FlyoutAction("Save", FlyoutResult.Cancel, isPrimary: true)
                }, null)
        {
        }
    }
}
