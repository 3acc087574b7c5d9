/*
 * Registers callbacks to be run periodically and is disposable.
 */
using System;

namespace GarlaTro.Core.Logging
{
    internal interface IPeriodicActionExecutor : IDisposable
    {
        void Register(Action callback);
    }
}
