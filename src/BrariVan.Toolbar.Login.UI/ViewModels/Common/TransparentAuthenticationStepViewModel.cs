/*
 * Runs the transparent authentication step inside the shared web-based flow and points it at the
 * Kerberos login endpoint on the toolbar server. Cookie handling and errors come from
 * WebBasedStepViewModelBase.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using Microsoft.Web.WebView2.Core;

namespace  BrariVan.Toolbar.Login.UI.ViewModels.Common
{
    public class TransparentAuthenticationStepViewModel : WebBasedStepViewModelBase
    {
        public TransparentAuthenticationStepViewModel(TransparentAuthenticationStep step,
            IToolbarContext toolbarContext,
            ICommandLineArguments commandLineArguments,
            IToolbarUIFeedbackService toolbarUIFeedbackService)
            : base(step, toolbarContext, commandLineArguments, toolbarUIFeedbackService)
        {
        }

        public override Uri GetStartingUrl()
        {
            // The leading "/" makes the path absolute, so any path on ToolbarServerUri is dropped
            // and only the scheme, host and port remain.
            return new Uri(_toolbarContext.Location.ToolbarServerUri, "/tbws/api/cidp-login/kerberos");
        }
    }
}
