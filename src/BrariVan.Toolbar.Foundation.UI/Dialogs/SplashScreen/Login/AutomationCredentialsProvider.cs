/*
 * Supplies login credentials for automated runs. Before the first authentication it builds them
 * from the command-line login and Base64 password. Afterwards it waits for credentials pushed
 * through Login. Both paths decode the password the same way, and Login may be called before or
 * while GetProvidedCredentials is awaited.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    using System;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using BrariVan.Toolbar.Foundation.Configuration;
    using BrariVan.Toolbar.Foundation.ToolbarContext;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;

    [ManualRegistration]
    internal class AutomationCredentialsProvider : IAutomationCredentialsProvider
    {
        private readonly ICommandLineArguments _cmd;
        private readonly IToolbarContext _toolbarContext;
        /// <summary>
        /// A time-windowed ReplaySubject replays only values pushed in the last 10 seconds. A Login
        /// call made up to 10 seconds before GetProvidedCredentials is still received, while older
        /// ones are dropped.
        /// </summary>
        private readonly ReplaySubject<NetworkCredential> _subject = new ReplaySubject<NetworkCredential>(TimeSpan.FromSeconds(10));

        public AutomationCredentialsProvider(ICommandLineArguments cmd, IToolbarContext toolbarContext)
        {
            _cmd = cmd;
            _toolbarContext = toolbarContext;
        }

        public async Task<NetworkCredential?> GetProvidedCredentials()
        {
            if (!string.IsNullOrEmpty(_toolbarContext.UserNameAfterFirstAuthentication))
            {
                // any credentials obtained during authentication process will not be stored
                // and should not be used to authenticate after toolbar has been loaded
                return await _subject.FirstAsync();
            }

            if (string.IsNullOrEmpty(_cmd.InitialLogin) || string.IsNullOrEmpty(_cmd.InitialPasswordBase64))
            {
                // Without both a login and a password on the command line, this path returns no
                // credential; the caller keeps awaiting the task from TaskHelper.GetNeverTask
                // instead of receiving null.
                return await TaskHelper.GetNeverTask<NetworkCredential?>();
            }

            return new NetworkCredential(_cmd.InitialLogin, DecodeBase64Password(_cmd.InitialPasswordBase64));
        }

        private string DecodeBase64Password(string passwordBase64)
        {
            // Convert.FromBase64String throws FormatException for input that is not valid Base64,
            // such as a length that is not a multiple of four. The resulting bytes are read as
            // UTF-8.
            var rawPasswordBytes = Convert.FromBase64String(passwordBase64);
            return Encoding.UTF8.GetString(rawPasswordBytes);
        }

        public void Login(string username, string passwordBase64)
        {
            _subject.OnNext(new NetworkCredential(username, DecodeBase64Password(passwordBase64)));
        }
    }
}
