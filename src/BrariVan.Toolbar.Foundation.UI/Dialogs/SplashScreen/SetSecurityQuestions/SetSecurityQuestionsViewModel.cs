using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.SetSecurityQuestions
{
    /// <summary>
    /// Asks a password user who has no security questions to set them. Set now answers true: the
    /// authenticator then signs in again through the web login, where the questions are set. Skip,
    /// or closing the screen, answers false and the sign-in goes on with the session it has. Open in
    /// browser shows the environment's security-questions page in the default browser.
    /// </summary>
    [ManualRegistration]
    internal class SetSecurityQuestionsViewModel : ViewModelBase, ISetSecurityQuestionsViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger<SetSecurityQuestionsViewModel>();

        private readonly IToolbarContext _toolbarContext;
        private readonly Func<IDefaultBrowserService> _defaultBrowserServiceFactory;
        private readonly TaskCompletionSource<bool> _validation = new TaskCompletionSource<bool>();

        public SetSecurityQuestionsViewModel(IToolbarContext toolbarContext, Func<IDefaultBrowserService> defaultBrowserServiceFactory,
            AuthSettings authSettings, LoginSettings loginSettings)
        {
            _toolbarContext = toolbarContext;
            _defaultBrowserServiceFactory = defaultBrowserServiceFactory;
            UserName = loginSettings.InitialUserName;
            SetNowCommand = new ActionCommand(() => _validation.TrySetResult(true));
            SkipCommand = new ActionCommand(Close);
            OpenInBrowserCommand = new AwaitableActionCommand(OpenInBrowser);
        }

        public string UserName { get; }

        public Task<bool> ValidationTask => _validation.Task;

        public ICommand SetNowCommand { get; }

        public ICommand SkipCommand { get; }

        public ICommand OpenInBrowserCommand { get; }

        public void Close()
        {
            _validation.TrySetResult(false);
        }

        private async Task OpenInBrowser()
        {
            var url = _toolbarContext.Location.Environment.SetSecurityQuestionUrl;
            try
            {
                await _defaultBrowserServiceFactory().OpenUrlAsync(url.ToString());
            }
            catch (Exception e)
            {
                Log.Error($"Failed to open the security questions page {url}", e);
            }
        }
    }
}
