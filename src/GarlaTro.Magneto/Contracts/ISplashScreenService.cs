using System;
using System.Threading.Tasks;
namespace GarlaTro.Magneto.Contracts;
/// <summary>
/// Splash Screen display service.
/// </summary>
public interface ISplashScreenService: IDisposable
{
    /// <summary>
    /// Opens a Spash Screen. The client <see cref="ISplashScreenService"/> can be disposed after this call.
    /// The returned <see cref="ISplashSession"/> instance can be used to access to various splash screen
    /// capabilities - update progress information, set its state, etc.
    /// </summary>
    /// <param name="request">Parameters for Splash Screen display request.</param>
    /// <returns>Session instance for Splash Screen.</returns>
    Task<ISplashSession> OpenAsync(ISplashRequest request);
}
