/*
 * Carries one request for a window's What's New list from the caller to whichever handler answers
 * it; the caller awaits Operation and the handler finishes it through CompleteOperation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    public class GetListArgs
    {
        private readonly UiKey _windowId;
        private readonly TaskCompletionSource<IEnumerable<WhatsNewDto>> _operation;

        public GetListArgs(UiKey windowId)
        {
            _windowId = windowId;
            _operation = new TaskCompletionSource<IEnumerable<WhatsNewDto>>();
        }

        public UiKey WindowId
        {
            get { return _windowId; }
        }

        public Task<IEnumerable<WhatsNewDto>> Operation
        {
            get { return _operation.Task; }
        }

        public void CompleteOperation(IEnumerable<WhatsNewDto> result)
        {
            // TrySetResult turns any later completion into a no-op, so only the first result
            // reaches awaiters.
            _operation.TrySetResult(result);
        }
    }
}
