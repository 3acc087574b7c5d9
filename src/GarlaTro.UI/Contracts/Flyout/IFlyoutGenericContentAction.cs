/*
 * A generic flyout action keyed by a Guid, with a caption, a primary flag and a WPF command.
 */
namespace GarlaTro.UI.Contracts.Flyout
{
  using System;
  using System.Windows.Input;

  public interface IFlyoutGenericContentAction
  {
    Guid Key { get; }
    string Text { get; }
    bool IsPrimary { get; }
    ICommand Command { get; }
  }
}
