/*
 * Drives the Azure MFA web login. It points the shared web-based step at the Entra ID login
 * endpoint on the toolbar server and lets the user restart the step through a command.
 */
using System;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.AzureMfa;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace  BrariVan.Toolbar.Login.UI.ViewModels.AzureMfa
{
    public class AzureMfaStepViewModel : WebBasedStepViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger<AzureMfaStepViewModel>();

        public ICommand TryAgainCommand { get; }

        public AzureMfaStepViewModel(AzureMfaStep step,
            IToolbarContext toolbarContext,
            ICommandLineArguments commandLineArguments,
            IToolbarUIFeedbackService toolbarUIFeedbackService)
            : base(step, toolbarContext, commandLineArguments, toolbarUIFeedbackService)
        {
            // The command takes no parameter and simply runs the step's own TryAgain.
            TryAgainCommand = new ActionCommand(step.TryAgain);
        }

        public override Uri GetStartingUrl()
        {
            // A path starting with "/" replaces any path in ToolbarServerUri, so only its scheme,
            // host and port are kept.
            return new Uri(_toolbarContext.Location.ToolbarServerUri, "/tbws/api/cidp-login/entra-id");
        }
    }
}
