/*
 * A disposable logging scope that can open a nested scope.
 */
using System;

namespace GarlaTro.Core.Logging
{
    public interface ILoggingScope : IDisposable
    {
        IDisposable BeginScope();
    }
}
