/*
 * Builds the action links shown beneath a user message dialog, one for each flag set in the
 * message's FeedbackLinks. They come in a fixed order: Settings, Contacts, logs, last log archive,
 * then Support Chat. Services are held as factories and resolved only when the link list is
 * enumerated or a link is clicked. The log link depends on whether a session exists. Signed-in
 * users get Send Logs, which attaches the message text and hides itself after a successful send;
 * others get Open Logs, which opens the log folder in Explorer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.Chat;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;
using BrariVan.Toolbar.UI.Services.SendLogsService;

namespace BrariVan.Toolbar.UI.Screens
{
    internal sealed class ToolbarUIFeedbackViewLinkFactory : IFeedbackViewLinkFactory
    {
        private readonly Func<ISupportService> _supportInfoServiceFactory;
        private readonly Func<ISendLogsService> _sendLogsServiceFactory;
        private readonly Func<IProxySettingsService> _proxySettingsServiceFactory;
        private readonly Func<IToolbarApplicationResourceFinder> _toolbarApplicationResourceFinderFactory;
        private readonly Func<IToolbarDirectoriesProvider> _toolbarDirectoriesProviderFactory;
        private readonly Func<IToolbarContext> _toolbarContextFactory;
        private readonly Func<IFileSystem> _fileSystemFactory;
  /// <summary>
  /// Evaluated on each enumeration, so the chat link follows the flag's current value.
  /// </summary>
  private readonly Func<bool> _supportChatEnabledFlagProvider;
  private readonly IChatProcessManager _chatProcessManager;

        public ToolbarUIFeedbackViewLinkFactory(
            Func<ISupportService> supportInfoServiceFactory,
            Func<ISendLogsService> sendLogsServiceFactory,
            Func<IProxySettingsService> proxySettingsServiceFactory,
            Func<IToolbarApplicationResourceFinder> toolbarApplicationResourceFinderFactory,
            Func<IToolbarDirectoriesProvider> toolbarDirectoriesProviderFactory,
            Func<IToolbarContext> toolbarContextFactory,
            Func<IFileSystem> fileSystemFactory,
            Func<IFeatureFlagManager> featureFlagManagerFactory,
            IChatProcessManager chatProcessManager
            )
        {
            _supportInfoServiceFactory = supportInfoServiceFactory;
            _sendLogsServiceFactory = sendLogsServiceFactory;
            _proxySettingsServiceFactory = proxySettingsServiceFactory;
            _toolbarApplicationResourceFinderFactory = toolbarApplicationResourceFinderFactory;
            _toolbarDirectoriesProviderFactory = toolbarDirectoriesProviderFactory;
            _toolbarContextFactory = toolbarContextFactory;
            _fileSystemFactory = fileSystemFactory;
            _chatProcessManager = chatProcessManager;
            // Reads the support chat flag with false passed as the default; the feature flag
            // manager is resolved again on each read.
            _supportChatEnabledFlagProvider = () => featureFlagManagerFactory().GetFlagValueIfInitializedOrDefault(
                "toolbar.support_chat.enable", false);
        }

        /// <summary>
        /// An iterator: nothing runs until the caller enumerates, including the resource finder
        /// lookup and the session check, and each enumeration builds new link view models.
        /// </summary>
        public IEnumerable<IFeedbackViewLink> GetLinksFor(UserMessage message)
        {
            var resourceFinder = _toolbarApplicationResourceFinderFactory();

            if (message.FeedbackLinks.HasFlag(Foundation.UI.Dialogs.MessageBox.FeedbackLinks.OpenSettings))
            {
                yield return new FeedbackLinkViewModel("Settings", resourceFinder.FindImageResource("CogOutlineRegularIcon"), feedbackViewModel =>
                {
                    _proxySettingsServiceFactory().ShowProxySettings();
                });
            }

            if (message.FeedbackLinks.HasFlag(Foundation.UI.Dialogs.MessageBox.FeedbackLinks.OpenContacts))
            {
                yield return new FeedbackLinkViewModel("Contacts", resourceFinder.FindImageResource("PhoneOutlineRegularIcon"), feedbackViewModel =>
                {
                    // Runs on the thread pool so the click handler returns at once; the task is
                    // not awaited, so its outcome does not reach the dialog.
                    TaskHelper.RunOnThreadPool(() => _supportInfoServiceFactory().OpenContactDetailsAsync());
                });
            }

            if (message.FeedbackLinks.HasFlag(Foundation.UI.Dialogs.MessageBox.FeedbackLinks.SendOrOpenLogs))
            {
                // Checked during enumeration, not on click, so a session that starts or ends while
                // the dialog is open does not swap the link.
                if (IsAuthenticated)
                {
                    // Turns the dialog's inline markup into plain text for the log note, e.g.
                    // "a<LineBreak/><Bold>b</Bold> &amp; c" becomes "a", a line break, then "'b' &
                    // c". "&amp;" is decoded after "&lt;" and "&gt;", so "&amp;lt;" becomes "&lt;"
                    // rather than "<".
                    string textValueForMessage = new StringBuilder(message.Message)
                            .Replace("<LineBreak/>", "\r\n")
                            .Replace("<Bold>", "'")
                            .Replace("</Bold>", "'")
                            .Replace("<Italic>", "'")
                            .Replace("</Italic>", "'")
                            .Replace("&lt;", "<")
                            .Replace("&gt;", ">")
                            .Replace("&amp;", "&")
                            .Replace("&quot;", "\"").ToString();

                    // For title "T" and message "M" this gives the header line, then "    'T'",
                    // then "  'M'", each on its own line.
                    var logsText = $"Toolbar NG: Logs from error dialog{Environment.NewLine}    \'{message.MessageTitle}\'{Environment.NewLine}  \'{textValueForMessage}\'";
                    // Declared before it is assigned so the click lambda can refer to the link
                    // that owns it.
                    FeedbackLinkViewModel sendLogsLinkViewModel = null;
                    sendLogsLinkViewModel = new FeedbackLinkViewModel("Send Logs", resourceFinder.FindImageResource("ListRegularIcon"), async feedbackViewModel =>
                    {
                        var sendLogsOk = await _sendLogsServiceFactory().SendLogs(feedbackViewModel, logsText, LogSource.ErrorDialog);
                        // A successful send hides the link; a failed send sets Hidden to false, so
                        // the link stays clickable.
                        sendLogsLinkViewModel.Hidden = sendLogsOk;
                    });

                    yield return sendLogsLinkViewModel;
                }
                else
                {
                    yield return new FeedbackLinkViewModel("Open Logs", resourceFinder.FindImageResource("ListRegularIcon"), feedbackViewModel =>
                    {
                        OpenLogsFolder();
                    });
                }
            }

            if (message.FeedbackLinks.HasFlag(Foundation.UI.Dialogs.MessageBox.FeedbackLinks.OpenLastLogsArchive))
            {
                // Shares the "Open Logs" label with the signed-out logs link, so a message with
                // both flags shown while signed out has two links of that name.
                yield return new FeedbackLinkViewModel("Open Logs", resourceFinder.FindImageResource("ListRegularIcon"), model =>
                {
                    OpenLastLogsArchive();
                });
      }

      // Both the flag on the message and the feature flag must be set; otherwise the chat link is
      // left out.
      if (message.FeedbackLinks.HasFlag(Foundation.UI.Dialogs.MessageBox.FeedbackLinks.ShowSupportChat) && _supportChatEnabledFlagProvider())
      {
        yield return new FeedbackLinkViewModel("Support Chat", resourceFinder.FindImageResource("ChatOutlineRegularIcon"), feedbackViewModel =>
        {
          // ShowChat's task is started and not awaited.
          TaskHelper.IgnoreAwait(_chatProcessManager.ShowChat());
        });
      }
    }

        /// <summary>
        /// A non-null Session counts as signed in; the context is resolved again on each read.
        /// </summary>
        private bool IsAuthenticated => _toolbarContextFactory().Session != null;

        private void OpenLogsFolder()
        {
            System.Diagnostics.Process.Start("explorer", _toolbarDirectoriesProviderFactory().RootLogDirectory);
        }

        /// <summary>
        /// Finds the newest entry by creation time, file or folder, anywhere under the archive
        /// directory and opens the folder that holds it. When the archive directory has no entries,
        /// it opens the root log folder instead.
        /// </summary>
        private void OpenLastLogsArchive()
        {
            string archiveLogsDirectory = _toolbarDirectoriesProviderFactory().LogsArchiveDirectory;
            var lastArchive = _fileSystemFactory().GetFileSystemInfosRecursively(archiveLogsDirectory)
                .OrderByDescending(info => info.CreationTimeUtc)
                .FirstOrDefault();

            if (lastArchive != null)
            {
                string lastArchivePath = lastArchive.FullName;
                // Opens the folder that contains the newest entry rather than the entry itself.
                System.Diagnostics.Process.Start("explorer", Path.GetDirectoryName(lastArchivePath));
            }
            else
            {
                OpenLogsFolder();
            }
        }
    }
}
