/*
 * A controller exposing an add-tab command, a flag for whether the ribbon window is loaded, and an
 * event carrying a boolean for that flag.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
  using System.Windows.Input;
  using System;

  public interface IAddTabCommandComponentController : BrariVan.Shell.Contracts.Modularity.Controllers.IController
  {
    /// <summary>
    /// Exposes the Add Tab Command.
    /// </summary>
    ICommand AddTabCommand { get; }

    bool IsRibbonWindowLoaded { get; }

    event Action<bool> IsRibbonWindowLoadedChanged;
  }
}
