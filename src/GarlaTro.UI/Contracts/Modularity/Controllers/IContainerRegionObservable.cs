/*
 * Subscribes a region observer and returns the subscription as an IDisposable.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
  using System;

  public interface IContainerRegionObservable
  {
    IDisposable Subscribe(IContainerRegionObserver observer);
  }
}
