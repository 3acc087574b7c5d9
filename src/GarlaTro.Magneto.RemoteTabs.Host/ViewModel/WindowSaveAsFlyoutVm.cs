/*
 * View model for a flyout that asks for a window name before saving, offering Save, Don't Save and
 * Cancel actions. Each action raises FlyoutContentComplete with its own result, and the flyout
 * host decides what happens next. Save is enabled only while the title is non-blank and passes the
 * supplied name check. When a binding reads the IDataErrorInfo members, Validate produces the
 * error text and also refreshes Save's enabled state.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    internal class WindowSaveAsFlyoutVm : NotificationModel, IWindowSaveAsFlyoutVm, System.ComponentModel.IDataErrorInfo
    {
        private readonly Func<string, bool> _validateNameFunc;
        /// <summary>
        /// Starts with an empty handler, so raising the event with no outside subscriber does
        /// nothing.
        /// </summary>
        public event Action<FlyoutResult> FlyoutContentComplete = result => { /* DCS Code Coverage IGNORE */ };

        private static readonly ILog Logger = LogManager.GetLogger<WindowSaveAsFlyoutVm>();

        private string _windowTitle;
        public WindowSaveAsFlyoutVm(string windowTitle, string description, Func<string, bool> validateNameFunc, IFlyoutContent additionalContent)
        {
            _validateNameFunc = validateNameFunc;
            Description = description;

            WindowTitle = windowTitle;
            FlyoutContent = additionalContent;            

            //assign discard command
            DiscardCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.DiscardAndExit.Key, "Don't Save", new DelegateCommand(() =>
            {
                OnContentCompletion(WorkspaceFlyoutResult.DiscardAndExit);
            }), false);

            CancelCommand = new FlyoutGenericContentAction(FlyoutResult.Cancel.Key, "Cancel", new DelegateCommand(() =>
            {
                OnContentCompletion(FlyoutResult.Cancel);
            }), false);

            //assign save command
            SaveCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.SaveAndExit.Key, "Save", new DelegateCommand(() =>
            {
                // The can-execute lambda reads _windowTitle each time it is queried, so it applies
                // GetError's two rules to the latest edit.
                OnContentCompletion(WorkspaceFlyoutResult.SaveAndExit);
            }, () => !string.IsNullOrWhiteSpace(_windowTitle) && validateNameFunc(_windowTitle)), false);
        }

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                UpdateProperty(() => WindowTitle, ref _windowTitle, value);
            }
        }

        public string Description { get; private set; }

        public IFlyoutGenericContentAction CancelCommand { get; private set; }
        public IFlyoutGenericContentAction DiscardCommand { get; private set; }
        public IFlyoutGenericContentAction SaveCommand { get; private set; }
        public IFlyoutContent FlyoutContent { get; private set; }

        /// <summary>
        /// additionalContent may be null, in which case the handle is simply not passed on.
        /// </summary>
        public void SetHandle(IntPtr handle)
        {
            if (FlyoutContent != null)
            {
                FlyoutContent.SetHandle(handle);
            }
        }

        private void OnContentCompletion(FlyoutResult result)
        {
            // The handler is copied to a local first so that an unsubscribe between the null check
            // and the call cannot leave a null delegate to invoke.
            var contentComplete = FlyoutContentComplete;
            if (contentComplete != null)
            {
                contentComplete(result);
            }
            else
            {
                Logger.Error("FormAction handler is not set in window save flyout");
            }
        }

        #region IDataErrorInfo

        private string GetError(string title)
        {
            // A whitespace-only name such as "  " trims to length 0 and counts as empty.
            if (title.Trim().Length == 0)
            {
                return "The name shouldn't be empty.";
            }

            if (!_validateNameFunc(title))
            {
                return "The name is not unique.";
            }

            return null;
        }

        private ValidationResult Validate()
        {
            // Every read of the indexer or Error comes through here, so each validation pass also
            // makes the Save button re-query its can-execute state.
            var message = GetError(_windowTitle);

            var isValid = message == null;

            //update button's availability
            ((DelegateCommand)SaveCommand.Command).RaiseCanExecuteChanged();

            return new ValidationResult(isValid, message);
        }

        public string this[string columnName]
        {
            get
            {
                var result = Validate();
                // columnName is ignored, so every validated property reports the title's error;
                // for example, a name rejected by validateNameFunc yields "The name is not
                // unique."
                return result.IsValid ? null : result.ErrorContent.ToString();
            }
        }

        public string Error
        {
            get
            {
                var result = Validate();
                return result.IsValid ? null : result.ErrorContent.ToString();
            }
        }

        #endregion
    }
}
