/*
 * Hosts the login screen's header and form view models and exposes the workflow action stream they
 * share. The subject is supplied by the caller and shared with the form and header, so what they
 * push shows up in WorkflowActions. Closing hides the view and publishes a Cancel action, whether
 * Close is called directly or requested by the form.
 */
using System;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.ViewModels;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    [ManualRegistration]
    internal class LoginViewModel : ViewModelBase, ILoginViewModel, ISplashScreenContent
    {
        private readonly Subject<WorkflowAction> _workflowActionsSubject;

        public IObservable<WorkflowAction> WorkflowActions => _workflowActionsSubject;
        public ILoginFormViewModel LoginFormViewModel { get; }
        public ILoginSwitchHeaderViewModel HeaderViewModel { get; }
        
        public string UnauthorizedAccessProhibitedMessage => LoginFormConstantsAndReferences.UnauthorizedAccessWarningMessage;

        private bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value == _isVisible) return;
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public LoginViewModel(
            Subject<WorkflowAction> workflowActionsSubject,
            ILoginFormViewModel loginFormViewModel,
            ILoginSwitchHeaderViewModel headerViewModel)
        {
            _workflowActionsSubject = workflowActionsSubject;
            LoginFormViewModel = loginFormViewModel;
            // Registering Close here lets the form trigger the same hide-and-cancel path as a
            // direct Close call.
            LoginFormViewModel.SetCloseRequestHandler(Close);
            HeaderViewModel = headerViewModel;
        }
        
        public void Close()
        {
            IsVisible = false;
            // Each call publishes Cancel, even a repeat call made when the view is already hidden.
            _workflowActionsSubject.OnNext(new WorkflowAction(WorkflowActionType.Cancel));
        }
    }
}
