/*
 * Hands a list of What's New items to a handler that marks them read, and lets the requester await
 * Operation until the handler calls CompleteOperation.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    public class MarkAsReadArgs
    {
        private readonly IEnumerable<WhatsNewDto> _whatsNewToMarkList;
        private readonly TaskCompletionSource<Unit> _operation;

        public MarkAsReadArgs(IEnumerable<WhatsNewDto> whatsNewToMarkList)
        {
            _whatsNewToMarkList = whatsNewToMarkList;
            _operation = new TaskCompletionSource<Unit>();
        }

        public IEnumerable<WhatsNewDto> WhatsNewToMarkList
        {
            get { return _whatsNewToMarkList; }
        }

        /// <summary>
        /// Exposed as a plain Task because the Unit result carries no data and only signals
        /// completion.
        /// </summary>
        public Task Operation
        {
            get { return _operation.Task; }
        }

        public void CompleteOperation()
        {
            _operation.TrySetResult(Unit.Default);
        } 
    }
}
