/*
 * Tracks whether the Citrix session is connected and publishes each change as an observable
 * stream. The constructor seeds a BehaviorSubject with the current status and starts Poll on the
 * thread pool. Poll returns at once outside a Citrix session; otherwise it calls Check once per
 * interval until the toolbar shutdown event sets _exit. Check pushes a value only when it differs
 * from _lastStatus, so subscribers see the initial value and then only transitions.
 */
namespace BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders;

using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using global::Common.Logging;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Synapse.Client.Provide;
using BrariVan.Toolbar.Foundation.Citrix;

internal sealed class CitrixServiceProvider : ICitrixServiceProvider
{
    private static readonly ILog Log = LogManager.GetLogger<CitrixServiceProvider>();

    /// <summary>
    /// Holds the latest status, so a new subscriber to IsConnectedStream receives it immediately.
    /// </summary>
    private readonly BehaviorSubject<bool> _subject;
    private TimeSpan _pollInterval;
    private bool _exit;
    private bool _lastStatus;
    private readonly ICitrixApi _citrixApi;

    public CitrixServiceProvider(IToolbarContext toolbarContext, ICitrixApi citrixApi)
    {
        _citrixApi = citrixApi;
        _lastStatus = _citrixApi.IsConnected();
        _subject = new BehaviorSubject<bool>(_lastStatus);
        _pollInterval = TimeSpan.FromSeconds(1);

        toolbarContext.ToolbarShuttingDown += _ => _exit = true;

        TaskHelper.ScheduleOnThreadPool(Poll);
    }

    private async Task Poll()
    {
        if (!_citrixApi.IsCitrixSession())
        {
            Log.InfoFormat("Not a Citrix session.");
            return;
        }

        Log.InfoFormat(
            "Citrix session detected. Polling session status every {0:c}",
            _pollInterval
        );

        while (!_exit)
        {
            Check();
            await Task.Delay(_pollInterval);
        }
    }

    private void Check()
    {
        try
        {
            var status = _citrixApi.IsConnected();

            // Repeated readings are dropped: after a seeded true, readings of true, true, false
            // push only false.
            if (status == _lastStatus)
            {
                return;
            }

            var statusString = status ? "Connected" : "Disconnected";

            Log.Info($"Citrix session {statusString}");

            _lastStatus = status;
            _subject.OnNext(status);
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so one failed reading does not end the polling
            // loop.
            Log.Warn("Error checking Citrix session status", ex);
        }
    }

    public Task<bool> IsCitrixSession() => Task.FromResult(_citrixApi.IsCitrixSession());
    /// <summary>
    /// Reads the API directly rather than _lastStatus, so between polls it can differ from the
    /// stream's latest value.
    /// </summary>
    public Task<bool> IsConnected() => Task.FromResult(_citrixApi.IsConnected());

    public IObservable<bool> IsConnectedStream() => _subject.AsObservable();
}
