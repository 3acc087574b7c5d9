using System.Windows.Media;

namespace GarlaTro.Magneto.Contracts;

/// <summary>
/// Request to show the Splash Screen.
/// </summary>
public interface ISplashRequest
{
    /// <summary>
    /// Application Information.
    /// </summary>
    IApplicationInfo ApplicationInfo { get; }

    /// <summary>
    /// Window Information.
    /// </summary>
    IWindowInfo WindowInfo { get; }

    /// <summary>
    /// Snapshot of Splash Screen.
    /// </summary>
    ImageSource Snapshot { get; }
    
    /// <summary>
    /// Initial loading stage.
    /// </summary>
    IStage InitialStage { get; }
}
