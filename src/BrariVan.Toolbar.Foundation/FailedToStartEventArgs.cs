/*
 * Carries the exception behind a start failure; only the constructor sets it.
 */
using System;

namespace BrariVan.Toolbar.Foundation
{
    public class FailedToStartEventArgs
    {
        public FailedToStartEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
