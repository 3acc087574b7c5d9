/*
 * A controller exposing next-tab and previous-tab commands, plus two argument-less events that
 * request activation of the next or previous tab.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
  using BrariVan.Common;
  using System;
  using System.Windows.Input;

  public interface IActivateTabCommandComponentController : BrariVan.Shell.Contracts.Modularity.Controllers.IController
  {
    ICommand ActivateNextTabCommand { get; }

    ICommand ActivatePreviousTabCommand { get; }

    event System.Action RequestNextTabActivation;
    event System.Action RequestPreviousTabActivation;
  }
}
