/*
 * Reads the support chat app key from preferences and uses it to prefetch the chat package in the
 * background or to launch the chat app. Both public methods read the key afresh from a preferences
 * manager obtained from the factory, so a changed preference applies on the next call. A missing
 * key is only logged during initialization, but showing the chat throws an exception.
 */
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Services.Chat
{
    [ManualRegistration]
    internal class NewChatProcessManager : IChatProcessManager
    {
        private static readonly ILog Log = LogManager.GetLogger<NewChatProcessManager>();
        private readonly Func<IPreferencesManager> _preferencesManagerFactory;
        private readonly Func<ILaunchService> _launchServiceFactory;
        private readonly IBackgroundPackageDownloader _backgroundPackageDownloader;
        private const string ToolbarSupportChatAppKey = "Toolbar/SupportChat/ChatAppKey";
        /// <summary>
        /// Composite format string whose one placeholder receives the preference path, not the key
        /// value, because the value is null or empty whenever this message is used.
        /// </summary>
        private const string ToolbarSupportChatAppKey0IsNullOrEmptyFormatMessage = "ToolbarSupportChatAppKey: {0} is null or empty";

        public NewChatProcessManager(Func<IPreferencesManager> preferencesManagerFactory,
            Func<ILaunchService> launchServiceFactory, IBackgroundPackageDownloader backgroundPackageDownloader)
        {
            _preferencesManagerFactory = preferencesManagerFactory;
            _launchServiceFactory = launchServiceFactory;
            _backgroundPackageDownloader = backgroundPackageDownloader;
        }

        public async Task InitializeChatClient()
        {
            var supportChatAppKey= await GetSupportChatAppKey();
            if (!string.IsNullOrEmpty(supportChatAppKey))
            {
                await _backgroundPackageDownloader.GetOrDownloadPackage(supportChatAppKey);
            }
            else
            {
                // Initialization does not fail on a missing key; the package is simply not
                // prefetched.
                Log.ErrorFormat(ToolbarSupportChatAppKey0IsNullOrEmptyFormatMessage, ToolbarSupportChatAppKey);
            }
        }

        public async Task ShowChat()
        {
            var supportChatAppKey = await GetSupportChatAppKey();

            if (!string.IsNullOrEmpty(supportChatAppKey))
            {
                await this._launchServiceFactory().LaunchAppWithErrorHandling(supportChatAppKey, new LaunchParameters(LaunchReferrer.Toolbar));
            }
            else
            {
                throw new ApplicationException(String.Format(ToolbarSupportChatAppKey0IsNullOrEmptyFormatMessage, ToolbarSupportChatAppKey));
            }
        }

        private async Task<string> GetSupportChatAppKey()
        {
            // Passing null as the default makes an absent preference yield null, which both
            // callers treat like an empty key.
            return await _preferencesManagerFactory().GetValueAsync(ToolbarSupportChatAppKey, (string)null);
        }
    }
}
