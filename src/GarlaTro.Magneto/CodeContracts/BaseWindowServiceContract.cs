/*
 * Abstract implementation of ISplashScreenService whose explicit OpenAsync and Dispose both throw
 * NotImplementedException. Disposing it through IDisposable therefore throws as well.
 */
namespace GarlaTro.Magneto.CodeContracts;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal abstract class BaseWindowServiceContract : GarlaTro.Magneto.Contracts.ISplashScreenService
{
    System.Threading.Tasks.Task<GarlaTro.Magneto.Contracts.ISplashSession> GarlaTro.Magneto.Contracts.ISplashScreenService.OpenAsync(GarlaTro.Magneto.Contracts.ISplashRequest request) => throw new System.NotImplementedException();

    void System.IDisposable.Dispose() => throw new System.NotImplementedException();
}
