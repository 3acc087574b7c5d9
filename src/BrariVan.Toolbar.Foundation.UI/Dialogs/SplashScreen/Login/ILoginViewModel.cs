/*
 * Splash-screen login content. It exposes the form and header view models and publishes
 * WorkflowAction values as an observable stream.
 */
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers;
using System;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    public interface ILoginViewModel : ISplashScreenContent
    {
        IObservable<WorkflowAction> WorkflowActions { get; }

        ILoginFormViewModel LoginFormViewModel { get; }

        ILoginSwitchHeaderViewModel HeaderViewModel { get; }

        string UnauthorizedAccessProhibitedMessage { get; }

        bool IsVisible { get; set; }
    }
}
