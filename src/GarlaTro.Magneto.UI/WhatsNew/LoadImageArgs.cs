/*
 * Pairs an item id with a task that a handler completes with the image string; callers await
 * Operation, and only the first CompleteOperation counts because TrySetResult ignores later ones.
 */
using System;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    public class LoadImageArgs
    {
        private readonly Guid _id;
        private readonly TaskCompletionSource<string> _operation;

        public LoadImageArgs(Guid id)
        {
            _id = id;
            _operation = new TaskCompletionSource<string>();
        }

        public Guid Id
        {
            get { return _id; }
        }

        public Task<string> Operation
        {
            get { return _operation.Task; }
        }

        public void CompleteOperation(string result)
        {
            _operation.TrySetResult(result);
        } 
    }
}
