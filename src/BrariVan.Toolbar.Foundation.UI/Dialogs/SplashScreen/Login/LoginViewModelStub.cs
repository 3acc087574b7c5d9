/*
 * Supplies the login screen's bindings from stub header and password form view models and an
 * action subject that nothing writes to.
 */
using System;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.ViewModels;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.PasswordLoginForm;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    internal class LoginViewModelStub : ILoginViewModel, ISplashScreenContent
    {
        public LoginViewModelStub()
        {
            HeaderViewModel = new LoginSwitchHeaderViewModelStub();
            LoginFormViewModel = new PasswordLoginFormViewModelStub();
            // Nothing in this class calls OnNext, so WorkflowActions never emits.
            WorkflowActions = new Subject<WorkflowAction>();
        }
        
        public ILoginSwitchHeaderViewModel HeaderViewModel { get; }

        public string UnauthorizedAccessProhibitedMessage
            => LoginFormConstantsAndReferences.UnauthorizedAccessWarningMessage;

        /// <summary>
        /// Starts false, whereas the real view model starts visible.
        /// </summary>
        public bool IsVisible { get; set; }

        public IObservable<WorkflowAction> WorkflowActions { get; }
        public ILoginFormViewModel LoginFormViewModel { get; }
        
        /// <summary>
        /// Does nothing: IsVisible stays as set and no Cancel is published, unlike the real view
        /// model.
        /// </summary>
        public void Close()
        {
        }
    }
}
