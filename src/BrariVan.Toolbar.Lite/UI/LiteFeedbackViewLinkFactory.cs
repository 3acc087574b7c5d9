/*
 * Builds the action links shown under a user message in Lite. Each flag set in the message's
 * FeedbackLinks adds at most one link, always in the order Settings, Contacts, Open Logs. The
 * services behind the links are resolved only when a link is clicked, and the resource finder only
 * when the sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;

namespace BrariVan.Toolbar.Lite.UI
{
    /// <summary>
    /// The links under Lite's error dialogs. Lite sends no logs and has no support chat (both belong
    /// to the main toolbar), so a message gets only its Settings, Contacts and Open Logs links.
    /// </summary>
    internal sealed class LiteFeedbackViewLinkFactory : IFeedbackViewLinkFactory
    {
        /// <summary>
        /// These are factories, not instances, so creating this class resolves none of the
        /// services; each one is called only at the moment it is needed.
        /// </summary>
        private readonly Func<ISupportService> _supportServiceFactory;
        private readonly Func<IProxySettingsService> _proxySettingsServiceFactory;
        private readonly Func<IToolbarApplicationResourceFinder> _resourceFinderFactory;
        private readonly Func<IToolbarDirectoriesProvider> _directoriesProviderFactory;

        public LiteFeedbackViewLinkFactory(Func<ISupportService> supportServiceFactory,
            Func<IProxySettingsService> proxySettingsServiceFactory,
            Func<IToolbarApplicationResourceFinder> resourceFinderFactory,
            Func<IToolbarDirectoriesProvider> directoriesProviderFactory)
        {
            _supportServiceFactory = supportServiceFactory;
            _proxySettingsServiceFactory = proxySettingsServiceFactory;
            _resourceFinderFactory = resourceFinderFactory;
            _directoriesProviderFactory = directoriesProviderFactory;
        }

        public IEnumerable<IFeedbackViewLink> GetLinksFor(UserMessage message)
        {
            // Because the method is an iterator, this runs at the start of enumeration. A message
            // with no matching flags still resolves the finder once and yields an empty sequence.
            var resourceFinder = _resourceFinderFactory();

            if (message.FeedbackLinks.HasFlag(FeedbackLinks.OpenSettings))
                yield return new FeedbackLinkViewModel("Settings", resourceFinder.FindImageResource("CogOutlineRegularIcon"),
                    _ => _proxySettingsServiceFactory().ShowProxySettings());

            // The contact details are opened on the thread pool, so the click returns without
            // waiting for the support service.
            if (message.FeedbackLinks.HasFlag(FeedbackLinks.OpenContacts))
                yield return new FeedbackLinkViewModel("Contacts", resourceFinder.FindImageResource("PhoneOutlineRegularIcon"),
                    _ => TaskHelper.RunOnThreadPool(() => _supportServiceFactory().OpenContactDetailsAsync()));

            // Either log flag gives the same single link, and with both set it still appears only
            // once; it opens the root log directory in Explorer.
            if (message.FeedbackLinks.HasFlag(FeedbackLinks.SendOrOpenLogs) || message.FeedbackLinks.HasFlag(FeedbackLinks.OpenLastLogsArchive))
                yield return new FeedbackLinkViewModel("Open Logs", resourceFinder.FindImageResource("ListRegularIcon"),
                    _ => System.Diagnostics.Process.Start("explorer", _directoriesProviderFactory().RootLogDirectory));
        }
    }
}
