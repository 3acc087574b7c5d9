using System;
using System.Diagnostics;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Base;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Login.UI.ViewModels
{
    public abstract class StepViewModel<T> : ViewModelBase, IStepViewModel where T : Step
    {
        private const string _contactSupportUrl =
            "https://toolbar.intranet.example/contact/index.html";
        private readonly IToolbarUIFeedbackService _toolbarUIFeedbackService;
        private const string _disclaimerUrl = "https://corporate.example/company/privacy-notice";
        private const string _cyberFraudPreventionUrl = "https://www.corporate.example/cyber/index";
        private const string _securityAwarenessUrl = "https://idp.example/am/XUI/?realm=global&service=autobahn#/securityAwareness";
        /// <summary>
        /// typeof(StepViewModel&lt;&gt;) names the open generic type, so every derived step view
        /// model logs under one logger.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(StepViewModel<>));

        public ICommand ChangeUsernameCommand { get; }
        public ICommand ChangeLoginTypeCommand { get; }
        public ICommand CloseErrorCommand { get; }
        public ICommand ContactSupportCommand { get; }
        public ICommand DisclaimerCommand { get; }
        public ICommand CyberFraudPreventionCommand { get; }
        public ICommand SecurityAwarenessCommand { get; }
        public ICommand ConnectivitySettingsCommand { get; }

        /// <summary>
        /// The environment label is shown only outside production.
        /// </summary>
        public bool ShowEnvironment => !_toolbarContext.Location.IsProduction;
        public string Environment => _toolbarContext.Location.Name;
        public string Version => _toolbarContext.Configuration.Version;
        public string CopyrightText =>
            $"Copyright © {DateTime.Now.Year} Example Company. All right reserved. Unauthorised access is prohibited.";


        private bool _isBusy;
        protected readonly IToolbarContext _toolbarContext;

        protected StepViewModel(T step, IToolbarContext toolbarContext, IToolbarUIFeedbackService toolbarUIFeedbackService)
        {
            _toolbarContext = toolbarContext;
            _toolbarUIFeedbackService = toolbarUIFeedbackService;
            Step = step;

            ContactSupportCommand = new ActionCommand(ContactSupport);
            DisclaimerCommand = new ActionCommand(Disclaimer);
            CyberFraudPreventionCommand = new ActionCommand(CyberFraudPrevention);
            SecurityAwarenessCommand = new ActionCommand(SecurityAwareness);
            ConnectivitySettingsCommand = new ActionCommand(ConnectivitySettings);
            
            // These method groups are bound to the step instance passed in, so the commands act on
            // that step for the life of this view model.
            ChangeUsernameCommand = new ActionCommand(step.ChangeUsername);
            ChangeLoginTypeCommand = new ActionCommand(step.ChangeLoginType);
            CloseErrorCommand = new ActionCommand(step.CloseError);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Setting the same value again raises no PropertyChanged.
                if (value == _isBusy)
                {
                    return;
                }

                _isBusy = value;
                OnPropertyChanged();
            }
        }

        public T Step { get; }

        /// <summary>
        /// The explicit implementation gives callers holding IStepViewModel the base Step type,
        /// while the public property keeps the typed T.
        /// </summary>
        Step IStepViewModel.Step => Step;

        private void ContactSupport()
        {
            OpenInSystemBrowser(_contactSupportUrl);
        }

        private void Disclaimer()
        {
            OpenInSystemBrowser(_disclaimerUrl);
        }
        private void CyberFraudPrevention()
        {
            OpenInSystemBrowser(_cyberFraudPreventionUrl);
        }

        private void SecurityAwareness()
        {
            OpenInSystemBrowser(_securityAwarenessUrl);
        }
        private void ConnectivitySettings()
        {
            _toolbarUIFeedbackService.OpenConnectivitySettings();
        }

        protected void OpenInSystemBrowser(string url)
        {
            // A string that does not parse as an absolute URI is logged and ignored instead of
            // throwing.
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                Log.Info($"Format of url: \"{url}\" isn't correct");
                return;
            }

            OpenInSystemBrowser(uri);
        }

        protected static void OpenInSystemBrowser(Uri uri)
        {
            var scheme = uri.Scheme;
            // Schemes other than http and https are logged and not opened, so file or other URIs
            // never reach Process.Start.
            if (scheme == "http" ||
                scheme == "https")
            {
                try
                {
                    Log.Error($"Opening url {uri.AbsoluteUri} in system browser");
                    Process.Start(uri.AbsoluteUri);
                }
                catch (Exception e)
                {
                    // A launch failure is logged and swallowed, so it never propagates into the
                    // command that opened the link.
                    Log.Error($"Exception during attempt to open url {uri.AbsoluteUri} in system browser", e);
                }
            }
            else
            {
                Log.Info($"Unexpected url scheme {scheme}. OpenInSystemBrowser supports only http and https schemes");
            }
        }
    }
}
