/*
 * Forwards a save-and-close request to the Ambassador observer with an empty key array and returns
 * the observer's task unchanged, so callers await whatever that save-and-close work produces.
 */
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;

using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.Ambassador
{
    internal sealed class AmbassadorApplicationController : IAmbassadorApplicationController
    {
        private readonly IAmbassadorObserver _observer;

        public AmbassadorApplicationController(IAmbassadorObserver observer)
        {
            Guard.ArgumentIsNotNull(observer, nameof(observer));

            _observer = observer;
        }

        public Task SaveAndCloseBundle()
        {
            return _observer.OnSaveAndClose(new UiKey[0]);
        }
    }
}
