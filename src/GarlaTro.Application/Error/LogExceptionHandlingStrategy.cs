/*
 * Exception handling strategy that logs each exception at error level as suppressed and returns
 * true from ProcessException, where the rethrowing variant returns false.
 */
using Common.Logging;

namespace GarlaTro.Application.Error
{
    public sealed class LogExceptionHandlingStrategy : BaseExceptionHandlingStrategy
    {
        private readonly ILog _logger;

        public LogExceptionHandlingStrategy()
            : this(LogManager.GetLogger<LogExceptionHandlingStrategy>())
        {
        }

        public LogExceptionHandlingStrategy(ILog logger)
        {
            _logger = logger;
        }

        protected override bool ProcessException(System.Exception exception)
        {   
            _logger.Error("Suppressed error", exception);
            return true;
        }
    }
}
