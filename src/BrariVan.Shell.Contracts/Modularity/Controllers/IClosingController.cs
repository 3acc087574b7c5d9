/*
 * Controller for closing a component, with a cancellable Closing event, a Closed event and a
 * can-be-closed flag read and set asynchronously.
 */
namespace BrariVan.Shell.Contracts.Modularity.Controllers {
  using System;
  using System.ComponentModel;
  using System.Threading.Tasks;

  public interface IClosingController : IController {
    event EventHandler<CancelEventArgs> Closing;

    event EventHandler Closed;

    bool Close();

    Task<bool> GetCanBeClosedAsync();

    Task<bool> SetCanBeClosedAsync(bool value);
  }
}
