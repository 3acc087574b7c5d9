using System;
using Common.Logging;

namespace GarlaTro.UI.Utility
{
    /// <summary>
    /// Writes exceptions caught in view and view-model code to the log; callers decide themselves
    /// whether to rethrow.
    /// </summary>
    public static class ExceptionLogger
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(ExceptionLogger));

        public static void LogError(Exception exception)
        {
            Logger.Error(exception.Message, exception);
        }
    }
}
