/*
 * Turns an exception into a string for logging.
 */
using System;

namespace GarlaTro.Core.Logging
{
    public interface IExceptionFormatter
    {
        string Format(Exception exception);
    }
}
