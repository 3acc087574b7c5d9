/*
 * A TaskCompletionSource links the screen to the sign-in code: GetNewPin hands out its task,
 * Continue completes it with a copy of the PIN, and Close cancels it. Each attempt needs a fresh
 * source, so the caller awaits GetNewPin, handles the outcome and calls GetNewPinAttemptHandled
 * before asking again. Editing either field clears that field's error. AreEqual compares the two
 * SecureStrings through unmanaged copies that are zeroed and freed afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.Services;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NewPin
{
    /// <summary>
    /// SecurID new-PIN screen: the PIN is entered twice; Continue checks that both are given and
    /// equal, marking the field at fault otherwise, and hands the PIN to the waiting sign-in step.
    /// Cancel (or closing) cancels the request, which the authenticator takes as the user going
    /// back to the login form. The view model is reused between attempts: GetNewPinAttemptHandled
    /// clears it for the next one.
    /// </summary>
    [ManualRegistration]
    internal class NewPinViewModel : ViewModelBase, INewPinViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger<NewPinViewModel>();

        private readonly ISecureIdHelpService _secureIdHelpService;
        /// <summary>
        /// Replaced for each attempt; a task taken before GetNewPinAttemptHandled stays bound to
        /// the old source.
        /// </summary>
        private TaskCompletionSource<SecureString> _newPin = new TaskCompletionSource<SecureString>();
        private SecureString _newPinValue;
        private SecureString _newPinConfirmation;
        private string _newPinError;
        private string _newPinConfirmationError;

        public NewPinViewModel(ISecureIdHelpService secureIdHelpService, LoginMode loginMode, ILaunchable app)
        {
            _secureIdHelpService = secureIdHelpService;
            LoginMode = loginMode;
            App = app;
            ContinueCommand = new ActionCommand(Continue);
            CancelCommand = new ActionCommand(Close);
            HelpWithSecurIdCommand = new AwaitableActionCommand(ShowHelp);
        }

        public LoginMode LoginMode { get; }

        /// <summary>
        /// The app a secondary sign-in is for (null for the toolbar's own sign-in).
        /// </summary>
        public ILaunchable App { get; }

        public SecureString NewPin
        {
            get => _newPinValue;
            set
            {
                _newPinValue = value;
                OnPropertyChanged();
                // Typing again clears the error shown for this field.
                NewPinError = null;
            }
        }

        public SecureString NewPinConfirmation
        {
            get => _newPinConfirmation;
            set
            {
                _newPinConfirmation = value;
                OnPropertyChanged();
                NewPinConfirmationError = null;
            }
        }

        public string NewPinError
        {
            get => _newPinError;
            private set
            {
                if (value == _newPinError) return;
                _newPinError = value;
                OnPropertyChanged();
            }
        }

        public string NewPinConfirmationError
        {
            get => _newPinConfirmationError;
            private set
            {
                if (value == _newPinConfirmationError) return;
                _newPinConfirmationError = value;
                OnPropertyChanged();
            }
        }

        public ICommand CancelCommand { get; }

        public ICommand ContinueCommand { get; }

        public ICommand HelpWithSecurIdCommand { get; }

        /// <summary>
        /// Returns the current attempt's task, so callers must fetch it again after
        /// GetNewPinAttemptHandled.
        /// </summary>
        public Task<SecureString> GetNewPin() => _newPin.Task;

        public void GetNewPinAttemptHandled()
        {
            _newPin = new TaskCompletionSource<SecureString>();
            NewPin = null;
            NewPinConfirmation = null;
        }

        public void Close()
        {
            // TrySetCanceled has no effect once the attempt has ended, so closing after Continue
            // changes nothing.
            _newPin.TrySetCanceled();
        }

        private void Continue()
        {
            // The checks run in order, so an empty PIN is reported before a mismatch and only one
            // error is set.
            if (NewPin == null || NewPin.Length == 0)
            {
                NewPinError = "Enter a new PIN.";
                return;
            }

            if (NewPinConfirmation == null || !AreEqual(NewPin, NewPinConfirmation))
            {
                NewPinConfirmationError = "The PINs do not match.";
                return;
            }

            // The waiting side gets its own copy, so clearing the fields for the next attempt
            // leaves it intact. A second Continue on a finished attempt has no effect.
            _newPin.TrySetResult(NewPin.Copy());
        }

        private static bool AreEqual(SecureString first, SecureString second)
        {
            // Strings of different lengths differ without either one being converted.
            if (first.Length != second.Length)
                return false;

            var firstPtr = IntPtr.Zero;
            var secondPtr = IntPtr.Zero;
            try
            {
                firstPtr = Marshal.SecureStringToBSTR(first);
                secondPtr = Marshal.SecureStringToBSTR(second);
                // A BSTR holds UTF-16 at two bytes per character, so a 4-digit PIN compares 8
                // bytes.
                for (var i = 0; i < first.Length * 2; i++)
                {
                    if (Marshal.ReadByte(firstPtr, i) != Marshal.ReadByte(secondPtr, i))
                        return false;
                }
                return true;
            }
            finally
            {
                // Each pointer is freed only if its conversion succeeded, and ZeroFreeBSTR wipes
                // the plain text before freeing it, also on an early return.
                if (firstPtr != IntPtr.Zero) Marshal.ZeroFreeBSTR(firstPtr);
                if (secondPtr != IntPtr.Zero) Marshal.ZeroFreeBSTR(secondPtr);
            }
        }

        private async Task ShowHelp()
        {
            try
            {
                await _secureIdHelpService.ShowInfographic();
            }
            catch (Exception e)
            {
                // A failure to show help is logged, not thrown, so the command ends normally.
                Log.Warn("Failed to show the SecurID help", e);
            }
        }
    }
}
