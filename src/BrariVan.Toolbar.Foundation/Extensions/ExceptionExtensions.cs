using System;
using System.IO;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class ExceptionExtensions
    {
        private const int ErrorHandleDiskFull = unchecked((int)0x80070027);
        private const int ErrorDiskFull = unchecked((int)0x80070070);

        /// <summary>
        /// The message of the exception and of each exception it wraps, outermost first, joined by " -> ".
        /// </summary>
        public static string GetChainedMessage(this Exception exception)
        {
            var messages = new System.Collections.Generic.List<string>();
            for (var current = exception; current != null; current = current.InnerException)
            {
                messages.Add(current.Message);
            }

            return string.Join(" -> ", messages);
        }

        /// <summary>
        /// True when the exception, or one it wraps, is an IO error saying the disk is full.
        /// </summary>
        public static bool IsDiskFull(this Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is IOException && (current.HResult == ErrorDiskFull || current.HResult == ErrorHandleDiskFull))
                {
                    return true;
                }

                if (current is AggregateException aggregate)
                {
                    foreach (var inner in aggregate.InnerExceptions)
                    {
                        if (inner.IsDiskFull())
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
