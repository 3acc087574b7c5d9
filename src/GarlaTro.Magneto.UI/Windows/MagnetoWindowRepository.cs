/*
 * Remembers which window key was activated most recently and answers whether a given key is that
 * one.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
    internal sealed class MagnetoWindowRepository : IMagnetoWindowRepository
    {
        private UiKey _lastActiveWindowKey;

        public bool GetIsLastActive(UiKey componentKey)
        {
            return componentKey == _lastActiveWindowKey;
        }

        public void SetIsActive(UiKey componentKey, bool isActive)
        {
            // Deactivation leaves the stored key untouched, so a window stays the last active one
            // until another window is activated.
            if (isActive)
                _lastActiveWindowKey = componentKey;
        }
    }
}
