/*
 * Gives each logging scope an id from the scope-id controller when it is constructed, and exposes
 * that id, the logger and the controller to derived scopes. BeginScope registers the id with the
 * controller and returns the scope itself, so a using block ends it through Dispose. Dispose
 * requires that the id the controller reports ending is this scope's own.
 */
namespace GarlaTro.Core.Logging
{
    using System;

    using BrariVan.Common;

    using GarlaTro.Contracts;

    internal abstract class BaseLoggingScope : ILoggingScope
    {
        /// <summary>
        /// Taken from GenerateScopeId once, in the constructor, and the same value is used for
        /// BeginScope and for the Dispose check.
        /// </summary>
        private readonly int _evaluationId;

        private readonly IExecutionLogger _logger;

        private readonly ILoggingScopeIdController _loggingScopeIdController;

        protected BaseLoggingScope(IExecutionLogger logger, ILoggingScopeIdController loggingScopeIdController)
        {
            Guard.ArgumentIsNotNull(logger, "logger");
            Guard.ArgumentIsNotNull(loggingScopeIdController, "loggingScopeIdController");

            _logger = logger;
            _loggingScopeIdController = loggingScopeIdController;
            // The id is generated only after both arguments pass their null checks.
            _evaluationId = loggingScopeIdController.GenerateScopeId();
        }

        protected int EvaluationId
        {
            get
            {
                return _evaluationId;
            }
        }

        protected IExecutionLogger Logger
        {
            get
            {
                return _logger;
            }
        }

        protected ILoggingScopeIdController LoggingScopeIdController
        {
            get
            {
                return _loggingScopeIdController;
            }
        }

        public IDisposable BeginScope()
        {
            // The id is registered only here, so constructing a scope without calling BeginScope
            // leaves the controller unchanged.
            _loggingScopeIdController.BeginScope(EvaluationId);

            return this;
        }

        public void Dispose()
        {
            // Any other id coming back from EndScope throws InvalidOperationException, so scopes
            // must be disposed in the order the controller ends them.
            if (_loggingScopeIdController.EndScope() != EvaluationId)
                throw new InvalidOperationException("Invalid logging scope ID was reverted.");
        }
    }
}
