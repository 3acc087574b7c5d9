/*
 * Public entry point that hands out logging scopes and decorators for prerequisite evaluation. All
 * of them share one execution logger and one scope-id controller, so ids and entries from
 * different scopes line up. The public constructor builds the logger from a writer, a stopwatch
 * time source, a periodic executor, an exception formatter, a scheduler and a batch size. An
 * expression that is the shared TruePrerequisite instance gets an empty scope and leaves no
 * entries.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Providers;

namespace GarlaTro.Core.Logging
{
    public sealed class PrerequisiteRepositoryLoggingStrategy : IPrerequisiteRepositoryLoggingStrategy, IDisposable
    {
        private readonly TaskScheduler _scheduler;
        private readonly IExecutionLogger _logger;
        private readonly ILoggingScopeIdController _loggingScopeIdController;

        /// <summary>
        /// The batch size and period go straight into the ExecutionLogger and the
        /// PeriodicActionExecutor; the scheduler is also kept for provider scopes.
        /// </summary>
        public PrerequisiteRepositoryLoggingStrategy(ILoggingEntryWriter writer, TaskScheduler scheduler, int batchSize, TimeSpan period)
            : this(new ExecutionLogger(writer, new TimeStampProvider(), new PeriodicActionExecutor(period), new ExceptionFormatter(), scheduler, batchSize), new LoggingScopeIdController())
        {
            // Only this constructor sets _scheduler. When the internal constructor is used,
            // _scheduler stays null and is passed as null to PrerequisiteProviderLoggingScope.
            _scheduler = scheduler;
        }

        /// <summary>
        /// Lets a caller supply its own logger and id controller; both must be non-null.
        /// </summary>
        internal PrerequisiteRepositoryLoggingStrategy(IExecutionLogger logger,
            ILoggingScopeIdController loggingScopeIdController)
        {
            Guard.ArgumentIsNotNull(logger, "logger");
            Guard.ArgumentIsNotNull(loggingScopeIdController, "loggingScopeIdController");

            _logger = logger;
            _loggingScopeIdController = loggingScopeIdController;
        }
       
        public ILoggingScope<bool> LogPermissionEvaluation(BasePrerequisiteExpression expression)
        {
            Guard.ArgumentIsNotNull(expression, "expression");

            // This is a reference comparison, not an equality check. Only the
            // TruePrerequisite.Value instance itself is skipped, and any other expression that is
            // always true is still logged.
            return !ReferenceEquals(expression, TruePrerequisite.Value)
                ? new PermissionExpressionEvaluationLoggingScope(expression, _logger, _loggingScopeIdController)
                : LoggingScopeExtensions.Empty<bool>();
        }

        public ILoggingScope<Task<bool>> LogAsyncPermissionEvaluation(BasePrerequisiteExpression expression)
        {
            Guard.ArgumentIsNotNull(expression, "expression");

            return !ReferenceEquals(expression, TruePrerequisite.Value)
                ? new PermissionExpressionEvaluationLoggingScope(expression, _logger, _loggingScopeIdController)
                : LoggingScopeExtensions.Empty<Task<bool>>();
        }

        public ILoggingScope<IObservable<bool>> LogObservablePermissionEvaluation(BasePrerequisiteExpression expression)
        {
            Guard.ArgumentIsNotNull(expression, "expression");

            return !ReferenceEquals(expression, TruePrerequisite.Value)
                ? new ObservablePermissionExpressionEvaluationLoggingScope(expression, _logger, _loggingScopeIdController)
                : LoggingScopeExtensions.Empty<IObservable<bool>>();
        }

        public ILoggingScope<Task<IPrerequisiteCallbackContext>> LogCallbackContextEvaluation(
            PrerequisiteMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");

            // Callback contexts and providers are always logged, with no TruePrerequisite
            // shortcut.
            return new CallbackContextLoggingScope(metadata, _logger, _loggingScopeIdController);
        }

        public IPrerequisiteProviderLoggingScope LogPrerequisiteProviderEvaluation(
            PrerequisiteProviderMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");

            return new PrerequisiteProviderLoggingScope(metadata, _logger, _loggingScopeIdController, _scheduler);
        }

        public IPrerequisiteProviderDecoratorProxy DecoratePrerequisiteProviderProxy(
            BasePrerequisite prerequisite, IPrerequisiteProviderDecoratorProxy provider)
        {
            Guard.ArgumentIsNotNull(provider, "provider");
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            return new PrerequisiteProviderProxyDecoratorLoggingScope(prerequisite, provider, _logger,
                _loggingScopeIdController);
        }

        public void Dispose()
        {
            // Disposes only the logger; the id controller and the scheduler are left as they are.
            _logger.Dispose();
        }
    }
}
