/*
 * Drives the load-failure screen from a LoadStatusInfo snapshot. The constructor starts a
 * one-second timer that keeps re-raising change notification for the elapsed-time text. It also
 * wraps the optional reload-app, reload-page and support callbacks as commands, and the reload
 * commands show a progress message first. UpdateError swaps in a new snapshot, resets the elapsed
 * time, re-notifies the derived properties and clears the progress flag. Dispose stops the timer,
 * and until then it keeps ticking.
 */
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.LoadFailure
{
    public class LoadFailureViewModel : NotifyPropertyChanged, IDisposable,
        ILoadFailureViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(nameof(LoadFailureViewModel));
        private DateTime _lastUpdated;
        /// <summary>
        /// Dispose sets this to null, so a second Dispose finds nothing to release.
        /// </summary>
        private Timer _refreshLastUpdateTimer;
        private bool _inProgress;
        private string _progressText;
        private LoadStatusInfo _loadStatusInfo;

        public LoadFailureViewModel(LoadStatusInfo loadStatusInfo,
            Action reloadAppStrategy = null,
            Action reloadPageStrategy = null,
            Action openSupportContactsStrategy = null)
        {
            _lastUpdated = DateTime.Now;
            // The System.Threading.Timer callback runs on a thread-pool thread, so PropertyChanged
            // for the elapsed text is raised off the UI thread.
            _refreshLastUpdateTimer = new Timer(state =>
            {
                OnPropertyChanged(nameof(LastTimeUpdatedString));
            });
            // A due time of zero fires the first tick at once, then one each second.
            _refreshLastUpdateTimer.Change(TimeSpan.Zero, TimeSpan.FromSeconds(1));
            _loadStatusInfo = loadStatusInfo;

            // CanExecute is false when no reload-app callback was given, so the command cannot
            // run.
            ReloadAppCommand = new ActionCommand(() =>
            {
                // Progress is set before the callback runs, and within this class only UpdateError
                // clears it again.
                ShowProgressIndicator("Reloading...");
                reloadAppStrategy?.Invoke();
            }, () => reloadAppStrategy != null);

            // Page reload is refused for renderer errors or when no callback was given;
            // ShowCounter reads this same check.
            ReloadPageCommand = new ActionCommand(() =>
            {
                ShowProgressIndicator("Refreshing...");
                reloadPageStrategy?.Invoke();
            }, () => _loadStatusInfo.ErrorType != LoadErrorType.Renderer &&
                     reloadPageStrategy != null);

            OpenSupportContactsCommand = new ActionCommand(openSupportContactsStrategy);
            CopyFailedUrlCommand = new ActionCommand(CopyErrorInfoToClipBoard);
        }

        /// <summary>
        /// False for renderer errors or without a page-reload callback, because it mirrors
        /// ReloadPageCommand.
        /// </summary>
        public bool ShowCounter => ReloadPageCommand.CanExecute(null);

        public bool InProgress
        {
            get => _inProgress;
            set
            {
                // Equal values return early, so no redundant change notification is raised;
                // ProgressText does the same.
                if (_inProgress == value) return;
                _inProgress = value;
                OnPropertyChanged();
            }
        }

        public string ProgressText
        {
            get => _progressText;
            set
            {
                if (_progressText == value) return;
                _progressText = value;
                OnPropertyChanged();
            }
        }

        public string Reason => ConvertErrorCode(_loadStatusInfo.ErrorType);
        /// <summary>
        /// Falls back from AppName to AppKey to "Application" only on null, so an empty AppName is
        /// shown as is.
        /// </summary>
        public string AppName => _loadStatusInfo.AppName ?? _loadStatusInfo.AppKey ?? "Application";
        /// <summary>
        /// Computed from the current time on every read, which is why the timer re-notifies it
        /// rather than storing a value.
        /// </summary>
        public string LastTimeUpdatedString => ConvertTimeSpan(DateTime.Now - _lastUpdated);

        /// <summary>
        /// Static and shared by all instances; IsLocalItIssue is a membership check against it.
        /// </summary>
        private static readonly HashSet<LoadErrorType> LocalItIssues = new HashSet<LoadErrorType>(new[]
        {
            LoadErrorType.DnsResolution,
            LoadErrorType.ConnectionRelated,
            LoadErrorType.Certificate
        });
        public bool IsLocalItIssue => LocalItIssues.Contains(_loadStatusInfo.ErrorType);
        public ICommand ReloadAppCommand { get; }
        public ICommand CopyFailedUrlCommand { get; }
        public ICommand ReloadPageCommand { get; }
        public ICommand OpenSupportContactsCommand { get; }

        /// <summary>
        /// Restarts the elapsed count, so an error arriving 90 s after the first one shows "just
        /// now" again.
        /// </summary>
        public void UpdateError(LoadStatusInfo loadStatusInfo)
        {
            _lastUpdated = DateTime.Now;
            _loadStatusInfo = loadStatusInfo;
            
            OnPropertyChanged(nameof(LastTimeUpdatedString));
            OnPropertyChanged(nameof(Reason));
            // The command objects stay the same instances, but ReloadPageCommand's CanExecute
            // reads _loadStatusInfo, so its answer can change with the new snapshot.
            OnPropertyChanged(nameof(CopyFailedUrlCommand));
            OnPropertyChanged(nameof(ReloadPageCommand));
            OnPropertyChanged(nameof(ShowCounter));
            OnPropertyChanged(nameof(OpenSupportContactsCommand));
            OnPropertyChanged(nameof(ReloadAppCommand));
            OnPropertyChanged(nameof(IsLocalItIssue));
            
            // Reset progress indicator if it was shown
            InProgress = false;
        }

        private void CopyErrorInfoToClipBoard()
        {
            try
            {
                // Clipboard.SetText can throw, for example while another process holds the
                // clipboard, so failures are only logged. Null fields print as empty text.
                Clipboard.SetText($@"Failed AppKey: {_loadStatusInfo.AppKey}
Browser type: {_loadStatusInfo.BrowserType}
Browser version: {_loadStatusInfo.BrowserVersion}
Initial url: {_loadStatusInfo.InitialUrl}
Failed url: {_loadStatusInfo.FailedUrl}
Original error: {_loadStatusInfo.OriginalErrorCodeName}: {_loadStatusInfo.OriginalErrorCode}
Original description:
    {_loadStatusInfo.ErrorDescription}");
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to copy Url to clipboard with: {ex}");
            }
        }

        /// <summary>
        /// Each phrase carries its own article, and types not listed fall back to "an error".
        /// </summary>
        private string ConvertErrorCode(LoadErrorType errorType)
        {
            switch (errorType)
            {
                case LoadErrorType.SystemRelated: return "a system-related error";
                case LoadErrorType.ConnectionRelated: return "a connection related error";
                case LoadErrorType.Certificate: return "a certificate error";
                case LoadErrorType.HTTP: return "an HTTP error";
                case LoadErrorType.Cache: return "a cache error";
                case LoadErrorType.Unexpected: return "an unexpected error";
                case LoadErrorType.FTP: return "an FTP error";
                case LoadErrorType.CertificateManager: return "a certificate manager error";
                case LoadErrorType.DnsResolution: return "a DNS resolution error";
                case LoadErrorType.Renderer: return "a renderer error";

                default: return "an error";
            }
        }
        private void ShowProgressIndicator(string progressText)
        {
            InProgress = true;
            ProgressText = progressText;
        }

        /// <summary>
        /// Lists only the non-zero parts. For example, 1 h 0 m 5 s gives "1h 5s ago" and 59.5 s
        /// gives "59s ago". Under one second, including a negative span after the clock moves back,
        /// gives "just now".
        /// </summary>
        private string ConvertTimeSpan(TimeSpan timeSpan)
        {
            if (timeSpan.TotalSeconds < 1)
            {
                return "just now";
            }

            var result = new StringBuilder();
            if (timeSpan.Days > 0)
            {
                result.Append(timeSpan.Days + "d ");
            }
            if (timeSpan.Hours > 0)
            {
                result.Append(timeSpan.Hours + "h ");
            }
            if (timeSpan.Minutes > 0)
            {
                result.Append(timeSpan.Minutes + "m ");
            }
            if (timeSpan.Seconds > 0)
            {
                result.Append(timeSpan.Seconds + "s ");
            }

            result.Append("ago");
            return result.ToString();
        }

        public void Dispose()
        {
            // Interlocked.Exchange hands the timer to a single caller, so concurrent or repeated
            // Dispose calls dispose it once.
            var timer = Interlocked.Exchange(ref _refreshLastUpdateTimer, null);
            timer?.Dispose();
        }
    }
}
