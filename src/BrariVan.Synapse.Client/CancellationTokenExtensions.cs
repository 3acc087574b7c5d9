/*
 * Links two tokens into one that is canceled when either is, wrapped so that disposing the result
 * also disposes the linked source.
 */
using System.Threading;

using Nito.AsyncEx;

namespace BrariVan.Synapse.Client
{
    public static class CancellationTokenExtensions
    {
        public static NormalizedCancellationToken Combine(this CancellationToken thisToken, CancellationToken otherToken)
        {
            return new NormalizedCancellationToken(CancellationTokenSource.CreateLinkedTokenSource(thisToken, otherToken));
        }
    }
}
