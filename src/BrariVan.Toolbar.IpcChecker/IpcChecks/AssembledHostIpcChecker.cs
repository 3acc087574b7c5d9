/*
 * Passes one cancellation token to every checker in the list, waits for all of them, and turns
 * each into a name-and-status pair; Dispose passes disposal on to every checker in the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks
{
    /// <summary>
    /// Runs every host check in parallel and records a per-component outcome instead of failing the
    /// whole check.
    /// </summary>
    internal class AssembledHostIpcChecker : IComponentsHostIpcChecker
    {
        private readonly List<IHostIpcChecker> _hostIpcCheckers;

        public AssembledHostIpcChecker(List<IHostIpcChecker> hostIpcCheckers)
        {
            _hostIpcCheckers = hostIpcCheckers;
        }

        public async Task<Tuple<string, string>[]> PerformCheck(CancellationToken cancellationToken)
        {
            // Task.WhenAll keeps the list order, so result i belongs to checker i; a null
            // exception becomes "Success", otherwise the status is the exception's ToString text.
            return (await Task.WhenAll(_hostIpcCheckers.Select(checker => GetStatusOfComponentCheck(checker, cancellationToken))).ConfigureAwait(false))
                .Select(t => new Tuple<string, string>(t.Item1, t.Item2?.ToString() ?? "Success")).ToArray();
        }

        private async Task<Tuple<string, Exception>> GetStatusOfComponentCheck(IHostIpcChecker ipcChecker, CancellationToken cancellationToken)
        {
            try
            {
                await ipcChecker.PerformCheck(cancellationToken).ConfigureAwait(false);
                return new Tuple<string, Exception>(ipcChecker.Name, null);
            }
            catch (Exception e)
            {
                // Catching here keeps Task.WhenAll from faulting, so one failing checker never
                // hides the results of the others.
                return new Tuple<string, Exception>(ipcChecker.Name, e);
            }
        }

        public void Dispose()
        {
            foreach (var ipcChecker in _hostIpcCheckers)
            {
                ipcChecker.Dispose();
            }
        }
    }
}
