namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
  using BrariVan.Common;
  using System;
  using System.Windows;
  using System.Windows.Input;

  /// <summary>
  /// Closing a tab raises RequestCloseTab for the host to handle.
  /// </summary>
  public interface ICloseTabController : BrariVan.Shell.Contracts.Modularity.Controllers.IController
  {
    /// <summary>
    /// Exposes the CLose Tab Command.
    /// </summary>
    ICommand CloseTabCommand { get; }

    // Define an event to request the ApplicationWindow to remove
    event System.Action RequestCloseTab;
  }
}
