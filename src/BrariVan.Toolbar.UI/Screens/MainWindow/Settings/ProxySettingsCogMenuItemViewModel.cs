/*
 * A cog-menu item that queues a connectivity-settings feature-usage event and then shows the proxy
 * settings through a lazily created service. The dialog call is synchronous, so the command
 * returns an already completed task.
 */
using System;
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Opens the proxy (connectivity) settings dialog.
    /// </summary>
    [ManualRegistration]
    public class ProxySettingsCogMenuItemViewModel : BaseCogMenuItemViewModel, IProxySettingsCogMenuItemViewModel
    {
        private readonly AwaitableActionCommand<ModifierKeys> _command;

        /// <summary>
        /// Wrapping the service in Lazy defers creating the proxy settings service until the item
        /// is first invoked.
        /// </summary>
        public ProxySettingsCogMenuItemViewModel(Lazy<IProxySettingsService> proxySettingsService, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _command = new AwaitableActionCommand<ModifierKeys>(keys =>
            {
                autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.CogMenu, CogMenuCategoryConstants.InvokeActionKey, CogMenuCategoryConstants.ConnectivitySettings));
                // The command's task completes only after ShowProxySettings returns, so any
                // exception it throws propagates from the command.
                proxySettingsService.Value.ShowProxySettings();
                return TaskHelper.CompletedTask;
            });

            Text = CogMenuCategoryConstants.ConnectivitySettings;
        }

        public override IAsyncCommand<ModifierKeys> Command => _command;
    }
}
