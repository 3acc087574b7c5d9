/*
 * Positions a component window by first handing it to a splash screen strategy, and falls back to
 * a default strategy when the splash step is skipped, fails or declines. Apply returns as soon as
 * the asynchronous splash call has started; the fallback runs later as a continuation on the
 * scheduler of the task factory chosen for the component. Contexts marked to skip the splash
 * screen, and windows held in the externally managed repository, go straight to the default
 * strategy. Nothing happens when the controller part says the position strategy should not be
 * applied.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Scaffolding;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.UI.Windows.Strategies
{
    internal sealed class FollowSplashScreenWindowPositionStrategy : IWindowStrategy
    {
        private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");

        private readonly IWindowStrategy _defaultStrategy;

        private readonly ISplashScreenStrategy _splashScreenStrategy;

        private readonly IExternallyManagedWindowsRepository _externallyManagedWindowsRepository;

        private readonly TaskFactory _taskFactory;

        public FollowSplashScreenWindowPositionStrategy(ISplashScreenStrategy splashScreenStrategy,
            IExternallyManagedWindowsRepository externallyManagedWindowsRepository,
            IWindowStrategy defaultStrategy,
            TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(splashScreenStrategy, "strategy");
            Guard.ArgumentIsNotNull(externallyManagedWindowsRepository, "externallyManagedWindowsRepository");
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
            Guard.ArgumentIsNotNull(defaultStrategy, "positionStrategy");
            _splashScreenStrategy = splashScreenStrategy;
            _externallyManagedWindowsRepository = externallyManagedWindowsRepository;
            _taskFactory = taskFactory;
            _defaultStrategy = defaultStrategy;
        }

        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
            if (!context.WindowStrategyControllerPart.ShouldApplyPositionStrategy)
            {
                return;
            }

            if (context.SkipSplashScreen || _externallyManagedWindowsRepository.Contains(context.ComponentWindow))
            {
                _defaultStrategy.Apply(context);
                return;
            }

            Logger.DebugFormat("Executing splash screen window strategy");
            UiKey correlationId = GetCorrelationId(context);
            TaskFactory taskFactory = GetTaskFactory(context.ComponentController);
            // No continuation options are passed, so the continuation runs whether the splash task
            // succeeds or faults, and ExecuteDefaultStrategy sorts out which case it is.
            _splashScreenStrategy.OnShowWindowAsync(context.ComponentController, correlationId, context.ComponentWindow, taskFactory)
                .ContinueWith(task => ExecuteDefaultStrategy(task, context), taskFactory.Scheduler);
        }

        /// <summary>
        /// Returns UiKey.Empty when the repository holds no correlation id for the component, so
        /// the splash strategy is always given a key.
        /// </summary>
        private static UiKey GetCorrelationId(WindowStrategyContext context)
        {
            UiKey uiKey;
            if (!context.UiRepository.TryGetCorrelationId(context.ComponentKey, out uiKey)) return UiKey.Empty;

            return uiKey;
        }

        /// <summary>
        /// The default strategy runs when the task faulted or returned false; a true result means
        /// the splash strategy placed the window itself, so nothing more is done.
        /// </summary>
        private void ExecuteDefaultStrategy(Task<bool> splashScreenResult, WindowStrategyContext context)
        {
            if (splashScreenResult.Exception != null)
            {
                Exception exception = splashScreenResult.Exception.Flatten();
                Logger.WarnFormat("External window position strategy failed with error:{0}", exception, exception.CreateLogMessage());
                _defaultStrategy.Apply(context);
                return;
            }

            if (!splashScreenResult.Result)
            {
                Logger.WarnFormat("External window position strategy was not able to handle window position");
                _defaultStrategy.Apply(context);
            }
        }

        /// <summary>
        /// Uses the component's own task factory part when it has one, so the splash call and its
        /// continuation run on that component's scheduler; otherwise the injected factory is used.
        /// </summary>
        private TaskFactory GetTaskFactory(IUiComponent component)
        {
            ITaskFactoryComponentPart taskFactoryComponentPart;
            if (!component.TryGetController(out taskFactoryComponentPart)) return _taskFactory;

            return taskFactoryComponentPart.TaskFactory;
        }
    }
}
