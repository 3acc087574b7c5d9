using System;

namespace GarlaTro.Magneto.UI
{
    /// <summary>
    /// Whether window navigation is enabled, watched by windows, tab regions and tabs.
    /// </summary>
    public interface IWindowNavigationStatusService
    {
        bool IsEnabled { get; set; }

        event Action StatusChanged;
    }
}
