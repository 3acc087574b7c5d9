/*
 * Controller exposing an availability state and a Disable call that hands back an IDisposable.
 */
namespace BrariVan.Shell.Contracts.Modularity.Controllers {
  using System;
  using BrariVan.Common;

  public interface IAvailabilityController : IController {
    IAvailability Availability { get; }

    IDisposable Disable();
  }
}
