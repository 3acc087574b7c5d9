using System.ComponentModel;
using System.Windows.Media;

namespace GarlaTro.Magneto.ViewModel;

/// <summary>
/// View-model counterpart of the public IApplicationInfo; adds change notification for bindings.
/// </summary>
interface IApplicationInfo : INotifyPropertyChanged
{
    /// <summary>
    /// Application Name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Application Version.
    /// </summary>
    string Version { get; }

    /// <summary>
    /// Application Icon.
    /// </summary>
    ImageSource Icon { get; }

    /// <summary>
    /// Brand appIcon.
    /// </summary>
    ImageSource BrandIcon { get; }
}
