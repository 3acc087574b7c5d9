/*
 * Creates a LimitedLoginWorkflow on each call. It combines the toolbar context and error view
 * model factory it holds with the caller's splash-screen workflow, settings and login mode. The
 * error view model factory is passed on, not invoked, so each error shown still gets its own view
 * model.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginError;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin
{
    class LimitedLoginWorkflowFactory : ILimitedLoginWorkflowFactory
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly Func<ILoginErrorViewModel> _limitedLoginViewModelFactory;

        public LimitedLoginWorkflowFactory(IToolbarContext toolbarContext, Func<ILoginErrorViewModel> limitedLoginViewModelFactory)
        {
            _toolbarContext = toolbarContext;
            _limitedLoginViewModelFactory = limitedLoginViewModelFactory;
        }

        public ILimitedLoginWorkflow Create(ISplashScreenWorkflow splashScreenWorkflow, AuthSettings authSettings, LoginMode loginMode)
        {
            return new LimitedLoginWorkflow(_toolbarContext, _limitedLoginViewModelFactory, splashScreenWorkflow, authSettings, loginMode);
        }
    }
}
