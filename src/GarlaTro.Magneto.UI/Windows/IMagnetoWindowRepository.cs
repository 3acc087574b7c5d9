/*
 * Tracks by UiKey whether each window is active or was last active.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Windows;

internal interface IMagnetoWindowRepository
{
    bool GetIsLastActive(UiKey componentKey);

    void SetIsActive(UiKey componentKey, bool isActive);
}
