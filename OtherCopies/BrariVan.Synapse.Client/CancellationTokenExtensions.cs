namespace BrariVan.Synapse.Client
{
    using System.Threading;

    using Nito.AsyncEx;

    using JetBrains.Annotations;

    /// <summary>
    /// Cancellation token extensions 
    /// </summary>
    internal static class CancellationTokenExtensions
    {
        /// <summary>
        /// Combines the tokens
        /// </summary>
        /// <param name="thisToken">The token one from original instance</param>
        /// <param name="otherToken">The other token that sould be combined with</param>
        /// <returns>The normalized token source that uses both tokens</returns>
        [NotNull]
        public static NormalizedCancellationToken Combine(
            this CancellationToken thisToken, 
            CancellationToken otherToken)
        {
            // The linked source cancels when either token is cancelled; the wrapper owns it, so
            // the caller must dispose the result to unregister from both tokens.
            return new NormalizedCancellationToken(CancellationTokenSource.CreateLinkedTokenSource(thisToken, otherToken));
        }
    }
}
