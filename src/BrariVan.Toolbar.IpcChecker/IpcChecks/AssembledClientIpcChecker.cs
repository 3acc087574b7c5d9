/*
 * Combines the client-side component checkers into one. Launching starts every component at once
 * with the same token and waits for all of them, and disposing disposes each in list order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks
{
    internal class AssembledClientIpcChecker : IClientIpcChecker
    {
        private readonly List<IClientIpcChecker> _clientIpcCheckers;

        public AssembledClientIpcChecker(List<IClientIpcChecker> clientIpcCheckers)
        {
            _clientIpcCheckers = clientIpcCheckers;
        }

        public Task Launch(CancellationToken cancellationToken)
        {
            // Task.WhenAll completes only after every launch has finished, and it faults if any of
            // them faulted. An empty list gives an already-completed task.
            return Task.WhenAll(_clientIpcCheckers.Select(ipcChecker => ipcChecker.Launch(cancellationToken)));
        }

        public void Dispose()
        {
            foreach (var ipcChecker in _clientIpcCheckers)
            {
                ipcChecker.Dispose();
            }
        }
    }
}
