/*
 * Takes over WebView2 downloads for one browser and reports them to a download callback.
 * OnDownloadStarting suppresses the default handling, holds a deferral, and asks the callback on a
 * thread pool thread for a target path. Back on the captured dispatcher it either cancels the
 * download, or sets the path, records a DownloadAttendant under a process-wide id and subscribes
 * to progress and state events. Those events report percent progress and then a final completed,
 * canceled or failed outcome, after which the entry is removed and DownloadCompleted fires.
 * CancelDownload, AllDownloadsCancelled and Dispose cancel the entries that are still recorded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Microsoft.Web.WebView2.Core;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Download
{
    internal sealed class WebView2DownloadHandler : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<WebView2DownloadHandler>();

        private readonly IWebBrowserDownloadCallback _downloadCallback;
        private readonly int _browserId;
        /// <summary>
        /// Only downloads that received a path are entered. Entries leave only through
        /// RaiseDownloadCompleted, so a download still here is one that can be cancelled.
        /// </summary>
        private readonly ConcurrentDictionary<uint, DownloadAttendant> _activeDownloads = new ConcurrentDictionary<uint, DownloadAttendant>();

        /// <summary>
        /// Static, so ids are unique across every handler in the process, not per browser.
        /// </summary>
        private static int _downloadIdSeed;
        private int _disposed;

        /// <summary>
        /// Initialized to an empty delegate so RaiseDownloadCompleted can invoke it when there are
        /// no subscribers.
        /// </summary>
        public event Action DownloadCompleted = () => { };

        public WebView2DownloadHandler(IWebBrowserDownloadCallback downloadCallback, int browserId)
        {
            _downloadCallback = downloadCallback;
            _browserId = browserId;
        }

        /// <summary>
        /// Marks the download as handled, takes a deferral and returns immediately to WebView2's
        /// dispatcher. The download callback runs on the thread pool and hops back onto the
        /// dispatcher only to apply its reply to the WebView2 data structures. The deferral is
        /// always released by the inner callback.
        /// </summary>
        public void OnDownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs e)
        {
            try
            {
                CoreWebView2DownloadOperation op = e.DownloadOperation;
                // Increment returns an int, and the cast to uint keeps ids positive past
                // int.MaxValue; for example, a wrapped -2147483648 becomes 2147483648.
                uint downloadId = (uint)Interlocked.Increment(ref _downloadIdSeed);
                string raw = op.Uri;
                // Empty URIs and data: URIs are reported as a null URL, so inline content is never
                // sent to the callback.
                string url = string.IsNullOrEmpty(raw) || raw.StartsWith("data:") ? null : raw;
                string suggestedName = SafeGetFileName(e.ResultFilePath);
                // An unknown total size becomes 0 bytes.
                long totalBytes = (long)op.TotalBytesToReceive.GetValueOrDefault();

                Log.InfoFormat("Browser {0} DownloadStarting: downloadId={1}, url={2}, suggestedName='{3}'",
                    _browserId, downloadId, url, suggestedName);

                // Handled = true stops WebView2 from showing its own download UI. The deferral
                // makes WebView2 wait for the Cancel or ResultFilePath set later before it
                // continues.
                e.Handled = true;
                CoreWebView2Deferral deferral = e.GetDeferral();

                // Dispatcher the callback must get back onto to apply its reply.
                Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;

                DownloadInfoDto info = new DownloadInfoDto
                    { SuggestedFileName = suggestedName, DownloadUri = url, TotalBytes = totalBytes };

                // Off the dispatcher: the round-trip may block for a long time.
                System.Threading.Tasks.Task.Run(() =>
                {
                    string downloadFilePath = null;
                    try
                    {
                        // Blocks this thread pool thread for the full round-trip. The value flows back via closure.
                        downloadFilePath = _downloadCallback.DownloadStarted(_browserId, downloadId, info);
                    }
                    catch (Exception ex)
                    {
                        Log.ErrorFormat("Browser {0} DownloadStarted host callback failed", ex, _browserId);
                    }

                    // Hop back to the UI thread to apply the reply to WebView2 state.
                    uiDispatcher.InvokeAsync(() =>
                    {
                        try
                        {
                            // A null or empty path, including the null left when the callback
                            // threw, cancels the download.
                            if (string.IsNullOrEmpty(downloadFilePath))
                            {
                                Log.InfoFormat("Browser {0} download {1} cancelled by host (no path)", _browserId, downloadId);
                                e.Cancel = true;
                                return;
                            }

                            e.ResultFilePath = downloadFilePath;

                            // The attendant is stored before the event handlers are attached, so
                            // their first event finds it.
                            DownloadAttendant attendant = new DownloadAttendant(downloadId, downloadFilePath, op);
                            _activeDownloads.TryAdd(downloadId, attendant);

                            // Subscribe progress/state handlers on the UI thread.
                            op.BytesReceivedChanged += (_, _) => OnBytesReceivedChanged(downloadId, op);
                            op.StateChanged += (_, _) => OnStateChanged(downloadId, op);
                        }
                        catch (Exception ex)
                        {
                            Log.ErrorFormat("Browser {0} failed to apply download decision for {1}", ex, _browserId, downloadId);
                        }
                        finally
                        {
                            // Always release the WebView2 event going back to the runtime.
                            deferral.Complete();
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Browser {0} failed to handle DownloadStarting", ex, _browserId);
            }
        }

        private void OnBytesReceivedChanged(uint downloadId, CoreWebView2DownloadOperation op)
        {
            // Events for unknown ids or after a terminal state are ignored.
            if (!_activeDownloads.TryGetValue(downloadId, out DownloadAttendant attendant) || attendant.IsTerminal)
                return;

            attendant.LastProgress = DateTime.Now;

            int? percent = null;
            if (op.TotalBytesToReceive.GetValueOrDefault() > 0)
            {
                // Example: 150 of 600 bytes gives 25. Math.Min caps the value at 100 should
                // BytesReceived exceed the total, and with an unknown total percent stays null.
                percent = (int)Math.Min(100, (op.BytesReceived * 100) / (long)op.TotalBytesToReceive.Value);
            }

            _downloadCallback.DownloadUpdated(_browserId, downloadId, percent);
        }

        private void OnStateChanged(uint downloadId, CoreWebView2DownloadOperation op)
        {
            if (!_activeDownloads.TryGetValue(downloadId, out DownloadAttendant attendant))
                return;

            switch (op.State)
            {
                case CoreWebView2DownloadState.InProgress:
                    // Intermediate state — bytes-received events carry progress.
                    break;

                case CoreWebView2DownloadState.Completed:
                    // Marking terminal first stops OnBytesReceivedChanged from reporting progress
                    // after completion.
                    attendant.MarkTerminal();
                    Log.InfoFormat("Browser {0} download {1} completed", _browserId, downloadId);
                    _downloadCallback.DownloadComplete(_browserId, downloadId);
                    RaiseDownloadCompleted(downloadId);
                    break;

                case CoreWebView2DownloadState.Interrupted:
                    attendant.MarkTerminal();

                    CoreWebView2DownloadInterruptReason reasonCode = op.InterruptReason;
                    // A cancel requested through this handler counts as canceled whatever reason
                    // WebView2 gives. Any other interrupt reason is reported as a failure.
                    if (attendant.CancelRequested
                        || reasonCode == CoreWebView2DownloadInterruptReason.UserCanceled)
                    {
                        Log.InfoFormat("Browser {0} download {1} cancelled", _browserId, downloadId);
                        _downloadCallback.DownloadCanceled(_browserId, downloadId);
                    }
                    else
                    {
                        Log.WarnFormat("Browser {0} download {1} failed: {2}", _browserId, downloadId, op.InterruptReason);
                        _downloadCallback.DownloadFailed(_browserId, downloadId);
                    }

                    // Completed, canceled and failed downloads all leave the dictionary and raise
                    // DownloadCompleted; InProgress does neither.
                    RaiseDownloadCompleted(downloadId);
                    break;
            }
        }

        public void CancelDownload(uint downloadId)
        {
            Log.InfoFormat("Browser {0} cancel download requested, id={1}", _browserId, downloadId);

            if (!_activeDownloads.TryGetValue(downloadId, out DownloadAttendant attendant))
            {
                Log.InfoFormat("Browser {0} download {1} not found for cancellation", _browserId, downloadId);
                return;
            }

            // This only requests the cancel. The outcome reaches the callback later, through
            // OnStateChanged as Interrupted.
            attendant.Cancel();
        }

        public void AllDownloadsCancelled()
        {
            // Enumerating a ConcurrentDictionary does not throw when entries are removed
            // concurrently. Each Cancel is wrapped so one failure does not stop the rest.
            foreach (KeyValuePair<uint, DownloadAttendant> item in _activeDownloads)
            {
                try
                {
                    item.Value.Cancel();
                }
                catch (Exception ex)
                {
                    Log.Warn($"Browser {_browserId} error cancelling download {item.Key}", ex);
                }
            }
        }

        private void RaiseDownloadCompleted(uint downloadId)
        {
            _activeDownloads.TryRemove(downloadId, out _);
            DownloadCompleted();
        }

        private static string SafeGetFileName(string path)
        {
            try
            {
                // Yields only the file-name part, so a folder path ending in report.pdf gives
                // report.pdf. A null, empty or rejected path gives an empty string.
                return string.IsNullOrEmpty(path) ? string.Empty : System.IO.Path.GetFileName(path);
            }
            catch
            {
                return string.Empty;
            }
        }

        public void Dispose()
        {
            // Exchange makes only the first Dispose call cancel downloads; later calls return at
            // once.
            if (Interlocked.Exchange(ref _disposed, 1) != 0)
                return;

            // Cancel any leftover in-flight operations.
            AllDownloadsCancelled();
        }

        private sealed class DownloadAttendant
        {
            private readonly CoreWebView2DownloadOperation _operation;
            private int _terminal;

            public DownloadAttendant(uint downloadId, string downloadPath, CoreWebView2DownloadOperation operation)
            {
                DownloadId = downloadId;
                DownloadPath = downloadPath;
                _operation = operation;
                LastProgress = DateTime.Now;
            }

            public uint DownloadId { get; }
            public string DownloadPath { get; }
            public DateTime LastProgress { get; set; }
            public bool CancelRequested { get; private set; }
            /// <summary>
            /// CompareExchange with equal values is an atomic read of the flag set by MarkTerminal.
            /// </summary>
            public bool IsTerminal => Interlocked.CompareExchange(ref _terminal, 0, 0) != 0;

            public void Cancel()
            {
                // The flag is set before the operation's Cancel, so the Interrupted state that
                // follows is reported as canceled rather than failed.
                CancelRequested = true;
                try
                {
                    _operation?.Cancel();
                }
                catch
                {
                    // The operation may have already finished before we got there.
                }
            }

            public void MarkTerminal()
            {
                Interlocked.Exchange(ref _terminal, 1);
            }
        }
    }
}
