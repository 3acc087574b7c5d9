/*
 * Merges two tokens into one that cancels when either cancels. The linked source is wrapped, so
 * disposing the result releases the link.
 */
using System.Threading;

using Nito.AsyncEx;

namespace BrariVan.Synapse.Client {
    internal static class CancellationTokenExtensions {
        public static NormalizedCancellationToken Combine(this CancellationToken thisToken, CancellationToken otherToken) {
            return new NormalizedCancellationToken(CancellationTokenSource.CreateLinkedTokenSource(thisToken, otherToken));
        }
    }
}
