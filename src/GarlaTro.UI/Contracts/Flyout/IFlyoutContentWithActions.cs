/*
 * Flyout content that raises FlyoutContentComplete carrying a FlyoutResult.
 */
namespace GarlaTro.UI.Contracts.Flyout
{
  using System;

  public interface IFlyoutContentWithActions : IFlyoutContent
  {
    event Action<FlyoutResult> FlyoutContentComplete;
  }
}
