/*
 * Builds host-side and client-side checkers from a fixed set of four components: named pipes,
 * event wait handle, WCF and parent window. Each request creates fresh component instances,
 * filters them, and wraps the chosen ones in an assembled checker. The host path also initializes
 * each chosen component with the shared parameters; that is where components write the values the
 * client later reads from its command line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.IpcChecker.IpcChecks.Components;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks
{
    internal class IpcCheckerFactory : IIpcCheckersFactory
    {
        private readonly ITimedTaskFactory _timedTaskFactory;

        public IpcCheckerFactory(ITimedTaskFactory timedTaskFactory)
        {
            _timedTaskFactory = timedTaskFactory;
        }

        Task<IComponentsHostIpcChecker> IHostIpcCheckersFactory.CreateHostIpcChecker(CheckIpcParams checkIpcParams,
            Func<string, Task<bool>> componentsCheckFilter)
        {
            // The caller's filter sees only the component's Name, such as "event_wait_handle", and
            // decides asynchronously whether to include it.
            return CreateHostIpcCheckerBase(checkIpcParams, checker => componentsCheckFilter(checker.Name));
        }

        IClientIpcChecker IClientIpcCheckerFactory.CreateClientIpcChecker(CheckIpcParams checkIpcParams)
        {
            // A component is kept when its IsCheckRequired finds its values in the parameters. A
            // component may store those values at this point, as the event checker stores its
            // handle name.
            var ipcCheckers = CreateAllCheckers().Where(checker => checker.IsCheckRequired(checkIpcParams)).Cast<IClientIpcChecker>().ToList();
            Log.Info("Creating ClientIpcChecker, required components: " + string.Join(", ", ipcCheckers.Select(component=>component.GetType().Name)));
            return new AssembledClientIpcChecker(ipcCheckers);
        }

        Task<IComponentsHostIpcChecker> IIpcCheckersFactory.CreateHostIpcCheckerForExistingParams(
            CheckIpcParams checkIpcParams)
        {
            // Selects the components whose values are already present in the given parameters,
            // instead of asking an outside filter.
            return CreateHostIpcCheckerBase(checkIpcParams, checker => Task.FromResult(checker.IsCheckRequired(checkIpcParams)));
        }

        private async Task<IComponentsHostIpcChecker> CreateHostIpcCheckerBase(CheckIpcParams checkIpcParams,
            Func<IComponentIpcChecker, Task<bool>> componentsCheckFilter)
        {
            List<IComponentIpcChecker> activatedCheckers = new List<IComponentIpcChecker>();
            var allCheckers = CreateAllCheckers();
            foreach (var checker in allCheckers)
            {
                // Filters are awaited one at a time, in the order CreateAllCheckers yields the
                // components.
                if (await componentsCheckFilter(checker))
                {
                    activatedCheckers.Add(checker);
                }
            }

            // All chosen components initialize concurrently on the same parameters object, so each
            // must write only its own properties.
            await Task.WhenAll(activatedCheckers.Select(t => t.Initialize(checkIpcParams))).ConfigureAwait(false);
            Log.Info("Creating HostIpcChecker, activated components: " + string.Join(", ", activatedCheckers.Select(component=>component.GetType().Name)));
            return new AssembledHostIpcChecker(activatedCheckers.Cast<IHostIpcChecker>().ToList());
        }

        /// <summary>
        /// This is an iterator, so each call builds new instances. Only the parent window checker
        /// receives the timed task factory.
        /// </summary>
        private IEnumerable<IComponentIpcChecker> CreateAllCheckers()
        {
            yield return new NamedPipesIpcChecker();
            yield return new EventWaitHandleIpcChecker();
            yield return new WcfIpcChecker();
            yield return new SetParentWindowChecker(_timedTaskFactory);
        }

        private static readonly ILog Log = LogManager.GetLogger<IpcCheckerFactory>();
    }
}
