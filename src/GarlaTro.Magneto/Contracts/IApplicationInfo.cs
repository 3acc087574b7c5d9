using System.Windows.Media;

namespace GarlaTro.Magneto.Contracts;

/// <summary>
/// Information about the splash requester application.
/// </summary>
public interface IApplicationInfo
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
    /// Brand Icon.
    /// </summary>
    ImageSource BrandIcon { get; }
}
