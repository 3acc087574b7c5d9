/*
 * Watches the process that launched this one and shuts this process down when that parent exits.
 * InitializeParentProcessMonitoring looks up the parent once, turns on exit notification and hooks
 * OnParentProcessExited. That handler resolves the shutdown service through the factory at exit
 * time and starts an asynchronous shutdown without awaiting it.
 */
#nullable enable

namespace BrariVan.Toolbar.Lite.Services;

using System;
using System.Diagnostics;
using System.Threading;

using global::Common.Logging;

using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Lite.Utils;

[ManualRegistration]
internal sealed class ParentProcessMonitoringService : IParentProcessMonitoringService
{
    private static readonly ILog Log = LogManager.GetLogger<ParentProcessMonitoringService>();

    private readonly Func<IInternalShutdownService> _shutdownServiceFactory;

    private int _initialized;
    private Process? _parentProcess;

    public ParentProcessMonitoringService(Func<IInternalShutdownService> shutdownServiceFactory)
    {
        _shutdownServiceFactory = shutdownServiceFactory;
    }

    public void InitializeParentProcessMonitoring()
    {
        // Interlocked.Exchange lets only the first call get past this check, even across threads;
        // later calls return without looking up the parent again.
        if (Interlocked.Exchange(ref _initialized, 1) != 0)
        {
            return;
        }

        _parentProcess = ProcessExtensions.GetParentProcess();
        if (_parentProcess is null)
        {
            // With no parent found nothing is subscribed, so this process never shuts down on its
            // own through this service.
            Log.WarnFormat("Parent process was not found. Skipping subscription on Main Toolbar");
            return;
        }

        Log.InfoFormat("Found parent process Id=`{0}`, ProcessName={1}", _parentProcess.Id, _parentProcess.ProcessName);
        // Process.Exited is raised only when EnableRaisingEvents is true, so the handler below
        // would never fire without this line.
        _parentProcess.EnableRaisingEvents = true;
        _parentProcess.Exited += OnParentProcessExited;
    }

    private void OnParentProcessExited(object? sender, EventArgs e)
    {
        Log.InfoFormat("Parent process exited. Shutting down");
        // The handler returns at once; IgnoreAwait receives the log and a message for a failed
        // shutdown, and the shutdown runs on without this event waiting for it.
        _shutdownServiceFactory().ShutdownAsync(Foundation.UserSettings.ShutdownReason.LiteShutdownOnParentProcessExit).IgnoreAwait(Log, "Exception during shutdown due to parent process exited");
    }
}
