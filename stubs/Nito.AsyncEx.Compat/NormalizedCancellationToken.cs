// Stand-in for Nito.AsyncEx v4's NormalizedCancellationToken and CancellationTokenHelpers.Timeout.
using System;
using System.Threading;

namespace Nito.AsyncEx
{
    /// <summary>A cancellation token together with the source it owns (disposed with it).</summary>
    public sealed class NormalizedCancellationToken : IDisposable
    {
        private readonly CancellationTokenSource _cts;

        public NormalizedCancellationToken(CancellationTokenSource cts)
        {
            _cts = cts;
            Token = cts.Token;
        }

        public CancellationToken Token { get; }

        public void Dispose()
        {
            _cts.Dispose();
        }
    }

    public static class CancellationTokenHelpers
    {
        /// <summary>A token that is cancelled once the timeout has elapsed.</summary>
        public static NormalizedCancellationToken Timeout(TimeSpan timeout)
        {
            return new NormalizedCancellationToken(new CancellationTokenSource(timeout));
        }
    }
}
