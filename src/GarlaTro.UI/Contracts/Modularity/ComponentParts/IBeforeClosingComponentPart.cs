/*
 * Raises BeforeClosing with CancelEventArgs, so handlers can set Cancel.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;
  using System.ComponentModel;

  public interface IBeforeClosingComponentPart
  {
    event EventHandler<CancelEventArgs> BeforeClosing;
  }
}
