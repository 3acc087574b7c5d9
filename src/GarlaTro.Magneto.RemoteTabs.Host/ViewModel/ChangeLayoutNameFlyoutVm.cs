/*
 * Holds the name the user types and checks it in two ways. Through IDataErrorInfo, the bound text
 * box shows the message; through the Apply command's CanExecute, the button stays disabled while
 * the name is invalid. Both paths call Validate, which reads the current field. Completion goes
 * out through FlyoutContentComplete as Apply or Cancel, and if nothing is subscribed the click is
 * only logged. Subclasses reuse the validation and completion for other buttons by overriding
 * OnLayoutNameChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// View model of a flyout that asks for a layout name: Apply completes it once the name is
    /// valid (not blank, and accepted by the given function), Cancel completes it with Cancel.
    /// </summary>
    internal class ChangeLayoutNameFlyoutVm : NotificationModel, IChangeLayoutNameFlyout, IDataErrorInfo
    {
        private static readonly ILog Logger = LogManager.GetLogger<ChangeLayoutNameFlyoutVm>();

        private readonly Func<string, bool> _validateNameFunc;
        private string _layoutName;

        public event Action<FlyoutResult> FlyoutContentComplete;

        public ChangeLayoutNameFlyoutVm(string title, string currentLayoutName, Func<string, bool> validateNameFunc)
        {
            _validateNameFunc = validateNameFunc;
            FlyoutTitle = title;
            // Set on the field rather than the property, so no change notification or command
            // refresh runs during construction.
            _layoutName = currentLayoutName;

            CancelCommand = new FlyoutGenericContentAction(FlyoutResult.Cancel.Key, "Cancel", new DelegateCommand(() => OnContentCompletion(FlyoutResult.Cancel)));
            // CanExecute runs the full validation every time it is queried, including the caller's
            // uniqueness function.
            ApplyCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.Apply.Key, "Apply", new DelegateCommand(() => OnContentCompletion(WorkspaceFlyoutResult.Apply), () => Validate().IsValid), true);
        }

        public string LayoutName
        {
            get { return _layoutName; }
            set
            {
                // The command is refreshed only when UpdateProperty reports a change, so setting
                // the same name again does nothing.
                if (UpdateProperty(() => LayoutName, ref _layoutName, value))
                {
                    OnLayoutNameChanged();
                }
            }
        }

        /// <summary>
        /// Exposed for the view to limit input; GetError does not check the length.
        /// </summary>
        public int MaxNameLength => 100;

        public IFlyoutGenericContentAction CancelCommand { get; protected set; }

        public IFlyoutGenericContentAction ApplyCommand { get; protected set; }

        public string FlyoutTitle { get; private set; }

        /// <summary>
        /// Part of the flyout contract; this content ignores the handle.
        /// </summary>
        public void SetHandle(IntPtr handle)
        {
        }

        protected void OnContentCompletion(FlyoutResult result)
        {
            // Copied to a local so that a handler removed on another thread between the check and
            // the call cannot cause a null invocation.
            var contentComplete = FlyoutContentComplete;
            if (contentComplete != null)
            {
                contentComplete(result);
            }
            else
            {
                Logger.Error("FormAction handler is not set in layout name flyout");
            }
        }

        /// <summary>
        /// The name decides whether the validated action can run, so its command is told to ask again.
        /// </summary>
        protected virtual void OnLayoutNameChanged()
        {
            (ApplyCommand?.Command as DelegateCommand)?.RaiseCanExecuteChanged();
        }

        protected ValidationResult Validate()
        {
            // A null message means the name is valid. For example, "  " gets the empty-name
            // message, and the uniqueness function is never called.
            var message = GetError(_layoutName);
            return new ValidationResult(message == null, message);
        }

        private string GetError(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return "The name shouldn't be empty.";
            }

            // The function is asked only about non-blank names, and any name it rejects is
            // reported as not unique.
            if (!_validateNameFunc(name))
            {
                return "The name is not unique.";
            }

            return null;
        }

        /// <summary>
        /// The column name is ignored, so every property gets the layout name's error; the layout
        /// name is the only thing validated.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var result = Validate();
                // When the result is invalid, ErrorContent holds the message string from GetError.
                return result.IsValid ? null : result.ErrorContent.ToString();
            }
        }

        public string Error => this[nameof(LayoutName)];
    }
}
