/*
 * Checks that a named, system-wide auto-reset event set in one process can be seen in another. On
 * the host, Initialize makes up a unique name, writes it into the shared parameters and creates
 * the event, and PerformCheck then waits on it. On the client, IsCheckRequired picks the name up
 * from the parameters, and Launch opens the same event and sets it once. The name field links the
 * two steps on each side, so Initialize or IsCheckRequired must run before the matching wait or
 * launch.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks.Components
{
    public class EventWaitHandleIpcChecker : IComponentIpcChecker
    {
        private EventWaitHandle _eventWaitHandle;
        private string _eventWaitHandleName;
        public string Name => "event_wait_handle";
        Task IComponentHostIpcChecker.Initialize(CheckIpcParams checkIpcParams)
        {
            // A new GUID for each run keeps separate checker runs from signalling each other's
            // event.
            _eventWaitHandleName = $"eventWaitHandleName-{Guid.NewGuid()}";
            checkIpcParams.EventWaitHandleName = _eventWaitHandleName;
            // The event is created unsignalled, so the wait ends only after a client calls Set.
            // Because it is auto-reset, one Set releases one wait.
            _eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, _eventWaitHandleName);
            return TaskHelper.CompletedTask;
        }

        async Task IHostIpcChecker.PerformCheck(CancellationToken cancellationToken)
        {
            Log.Info("Waiting for eventWaitHandle");
            // The handle is awaited with a 60-second limit passed to TaskHelper.ToTask, and the
            // wait is also tied to the caller's token through WithWaitCancellation.
            await TaskHelper.WithWaitCancellation(TaskHelper.ToTask(_eventWaitHandle, TimeSpan.FromSeconds(60)), cancellationToken).ConfigureAwait(false);
            Log.Info("Received signal from eventWaitHandle");
        }

        bool IComponentClientIpcChecker.IsCheckRequired(CheckIpcParams checkIpcParams)
        {
            if (!string.IsNullOrEmpty(checkIpcParams.EventWaitHandleName))
            {
                _eventWaitHandleName = checkIpcParams.EventWaitHandleName;
                return true;
            }

            return false;
        }

        Task IClientIpcChecker.Launch(CancellationToken cancellationToken)
        {
            Log.Info("Creating EventWaitHandle with " + _eventWaitHandleName + " name");
            // Constructing with an existing name attaches to the host's event. Disposing the local
            // handle right after Set does not undo the signal.
            using (var wh = new EventWaitHandle(false, EventResetMode.AutoReset, _eventWaitHandleName))
            {
                Log.Info("Sending signal by EventWaitHandle");
                wh.Set();
            }
            Log.Info("EventWaitHandle successfully send signal");
            return TaskHelper.CompletedTask;
        }

        public void Dispose()
        {
            // Only the host side creates a handle in this class, so on the client this does
            // nothing.
            _eventWaitHandle?.Dispose();
            _eventWaitHandle = null;
        }

        private static readonly ILog Log = LogManager.GetLogger<EventWaitHandleIpcChecker>();
    }
}
