using System;

namespace GarlaTro.Magneto.UI;

/// <summary>
/// Whether navigation between windows is enabled; StatusChanged tells of each change.
/// </summary>
public interface IWindowNavigationStatusService {
    bool IsEnabled { get; set; }

    event Action StatusChanged;
}
