/*
 * Builds a help step that lets a user reach their department's support: go back, send a prefilled
 * email, open the support contacts, or close. Every command is built in the constructor from the
 * captured arguments. Going back is reported through the Navigated event, which the hosting help
 * view model listens to. The mail and contacts commands both end by calling the close handler, if
 * one is set.
 */
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Common;
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen
{
    [ManualRegistration]
    public class ContactSupportStep : NotifyPropertyChanged, IContactSupportStep
    {
        private readonly IRealDepartment _department;

        /// <summary>
        /// Starting with an empty handler lets Navigated be raised without a null check, even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<INortenoHelpStep> Navigated = step => { };

        public ContactSupportStep(
            IRealDepartment department, 
            Action openContacts,
            IDefaultBrowserService defaultBrowserService, 
            INortenoHelpStep previousStep,
            ICloseRequestHandlerHolder closeRequestHandler)
        {
            _department = department;
            GoBackCommand = new DelegateCommand(() =>
            {
                Navigated(previousStep);
            });
            OpenMailCommand = new DelegateCommand(() =>
            {
                // The body and the subject are percent-escaped so that line breaks and spaces make
                // a valid mailto query. The support address is put in unescaped.
                var body = Uri.EscapeDataString(
                $@"Hi {_department.Name} Support Team,

I'm unable to login, so please:

1. Reset my NORTENO token
2. Clear existing PIN from my NORTENO token and generate new access email.

Kind regards");

                var subject = Uri.EscapeDataString("NORTENO Token Reset");

                defaultBrowserService.OpenUrlAsync($"mailto:{SupportEmailAddress}?subject={subject}&body={body}");

                closeRequestHandler.Close?.Invoke();
            });
            OpenSupportContactsCommand = new DelegateCommand(() =>
            {
                openContacts();
                closeRequestHandler.Close?.Invoke();
            });
            // CanExecute is false while the holder has no Close action, so a bound close button is
            // disabled until one is set.
            CloseCommand = new DelegateCommand(()=> closeRequestHandler.Close?.Invoke(), () => closeRequestHandler.Close != null );

        }
        public string SupportEmailAddress => _department.SupportEmail;
        public ICommand GoBackCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand OpenSupportContactsCommand { get; }
        public ICommand OpenMailCommand { get; }
    }
}
