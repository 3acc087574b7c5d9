/*
 * Combines several splash screen strategies into one. It runs all of them for a window and reports
 * true when at least one reported true. Show requests are checked for null arguments and passed to
 * every wrapped strategy. The combined result is computed on the injected task factory.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GarlaTro.UI.Contracts.Windows;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Properties;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Windows
{
    internal sealed class SplashScreenStrategyAggregator : ISplashScreenStrategy
    {
        #region Fields

        private readonly TaskFactory                _taskFactory;
        private readonly ISplashScreenStrategy[]    _strategies;

        #endregion

        #region Constructors

        public SplashScreenStrategyAggregator(ISplashScreenStrategy[] strategies, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(strategies, nameof(strategies));
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));

            _taskFactory = taskFactory;
            _strategies = strategies;
        }

        #endregion

        #region ISplashScreenStrategy Members

        public Task<Boolean> OnShowWindowAsync(IUiComponent component, UiKey correlationId, IWindow window, TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(window, nameof(window));
            Guard.ArgumentIsNotNull(component, nameof(component));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));
            return Execute(strategy => strategy.OnShowWindowAsync(component, correlationId, window, uiTaskFactory));
        }

        #endregion

        #region Others

        /// <summary>
        /// Zero strategies and one strategy are short-cut, so no continuation is scheduled. With
        /// more, every strategy is started before any is awaited.
        /// </summary>
        private Task<Boolean> Execute(Func<ISplashScreenStrategy, Task<Boolean>> strategyFunction)
        {
            if (_strategies.Length == 0)
                return ThreadingExtensions.FalseTask;

            if (_strategies.Length == 1)
                return strategyFunction(_strategies[0]);

            var tasks = new Task<Boolean>[_strategies.Length];

            for (Int32 i = 0; i < _strategies.Length; i++)
                tasks[i] = strategyFunction(_strategies[i]);

            // Exception is tested before Result, so a faulted strategy counts as false instead of
            // rethrowing inside the continuation. For example, results true, faulted and false
            // combine to true.
            return _taskFactory.ContinueWhenAll(tasks, _ => tasks.Any(task => task.Exception == null && task.Result));
        }

        #endregion
    }
}
