using System;
using System.Threading.Tasks;
using Common.Logging;

namespace GarlaTro.Magneto.RemoteTabs.Host
{
    /// <summary>
    /// The host's task helpers, in the form its WCF End methods call them: the failure is logged on
    /// the caller's logger with the caller's message and rethrown to the channel. Logging and
    /// ignoring a task's failure is the toolbar foundation's.
    /// </summary>
    internal static class TaskHelper
    {
        public static T EndAsyncResultTask<T>(this IAsyncResult completedTask, ILog logger, string onError)
        {
            try
            {
                return ((Task<T>)completedTask).Result;
            }
            catch (Exception e)
            {
                logger.Error(onError, e);
                throw;
            }
        }

        public static void EndAsyncResultTask(this IAsyncResult completedTask, ILog logger, string onError)
        {
            try
            {
                ((Task)completedTask).Wait();
            }
            catch (Exception e)
            {
                logger.Error(onError, e);
                throw;
            }
        }

        public static Task LogAndIgnoreExceptions(this Task task, ILog logger, string message, params object[] logArgs)
        {
            return BrariVan.Toolbar.Foundation.TaskHelper.LogAndIgnoreExceptions(task, logger, message, logArgs);
        }

        public static Task<T> LogAndIgnoreExceptions<T>(this Task<T> task, ILog logger, string message, params object[] logArgs)
        {
            return BrariVan.Toolbar.Foundation.TaskHelper.LogAndIgnoreExceptions(task, logger, message, logArgs);
        }
    }
}
