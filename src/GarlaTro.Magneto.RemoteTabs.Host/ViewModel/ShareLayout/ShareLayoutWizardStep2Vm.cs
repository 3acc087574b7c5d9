/*
 * Backs the link page of the sharing wizard. Back and Finish are plain delegates from the wizard,
 * while copying and mailing act on LinkUrl here. Both of those go through Try, which logs any
 * exception and then calls every registered error handler instead of letting the exception leave
 * the command. The parent fills LinkUrl and the window lists in an object initializer and
 * registers the error handlers after construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using Common.Logging;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
    /// <summary>
    /// Second step of the layout-sharing wizard: shows the link made for the chosen windows, copies
    /// it or puts it in a new mail; Back returns to the window choice, Finish closes the wizard.
    /// A failure to copy or mail the link goes to the error handlers.
    /// </summary>
    internal sealed class ShareLayoutWizardStep2Vm : NotificationModel, IShareLayoutWizardStep2Vm
    {
        private static readonly ILog Logger = LogManager.GetLogger<ShareLayoutWizardStep2Vm>();
        private static readonly Guid BackGuid = Guid.Parse("{B27D9E40-61A3-4C8F-9D15-3E8A7F2C0B64}");

        private readonly string _userEmail;
        /// <summary>
        /// The handlers run in registration order on every failure, and a handler added twice is
        /// called twice.
        /// </summary>
        private readonly List<Action> _errorHandlers = new List<Action>();
        private string _linkUrl;
        private bool _isWindowListExpanded;
        private bool _preparingEmail;

        public ShareLayoutWizardStep2Vm(string userEmail, Action back, Action finish)
        {
            _userEmail = userEmail;
            BackCommand = new FlyoutGenericContentAction(BackGuid, "Back", new DelegateCommand(back));
            FinishCommand = new FlyoutGenericContentAction(ShareLayoutFlyoutResult.Finish.Key, "Finish", new DelegateCommand(finish), true);
            // Clipboard.SetText throws on a null link, and Try turns that exception into
            // error-handler calls.
            CopyLinkToClipboardCommand = new DelegateCommand(() => Try(() => Clipboard.SetText(LinkUrl)));
            SendViaEmailCommand = new DelegateCommand(SendViaEmail, () => !PreparingEmail);
        }

        public IFlyoutGenericContentAction BackCommand { get; }

        public IFlyoutGenericContentAction FinishCommand { get; }

        public ICommand CopyLinkToClipboardCommand { get; }

        public ICommand SendViaEmailCommand { get; }

        public string LinkUrl
        {
            get { return _linkUrl; }
            set { UpdateProperty(() => LinkUrl, ref _linkUrl, value); }
        }

        public HashSet<UiKey> SelectedWindowKeys { get; set; }

        public List<ISelectedWindowInfo> SelectedWindows { get; set; }

        public bool IsWindowListExpanded
        {
            get { return _isWindowListExpanded; }
            set { UpdateProperty(() => IsWindowListExpanded, ref _isWindowListExpanded, value); }
        }

        public bool PreparingEmail
        {
            get { return _preparingEmail; }
            private set { UpdateProperty(() => PreparingEmail, ref _preparingEmail, value); }
        }

        public void AddErrorHandler(Action onError)
        {
            _errorHandlers.Add(onError);
        }

        private void SendViaEmail()
        {
            // Set for the duration of the call and reset in finally, so the flag clears whatever
            // happens inside.
            PreparingEmail = true;
            try
            {
                // Each part is percent-escaped. For example, a link containing ?a=1&b=2 is sent as
                // %3Fa%3D1%26b%3D2, so it cannot break the mailto query. A null address gives an
                // empty recipient.
                Try(() => Process.Start("mailto:" + Uri.EscapeDataString(_userEmail ?? string.Empty)
                    + "?subject=" + Uri.EscapeDataString("Shared layout") + "&body=" + Uri.EscapeDataString(LinkUrl ?? string.Empty)));
            }
            finally
            {
                PreparingEmail = false;
            }
        }

        private void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // Every failure is logged under the same message, whichever action failed.
                Logger.Error("Sharing the layout link failed", ex);
                foreach (Action onError in _errorHandlers)
                {
                    onError();
                }
            }
        }
    }
}
