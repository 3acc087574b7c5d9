/*
 * Disposable handle that hands out service channels of type T and owns the resources behind them.
 */
using System;

namespace GarlaTro.Core.Wcf.Infrastructure
{
    public interface IChannelOperation<out T> : IDisposable
    {
        T GetService();
    }
}
