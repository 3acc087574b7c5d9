/*
 * Creates a flyout from a view model and exposes the active flyout.
 */
namespace GarlaTro.UI.Contracts.Flyout
{
  public interface IFlyoutFactory
  {
    IFlyout Create(IFlyoutViewModel viewModel);
    IFlyout ActiveFlyout { get; }
  }
}
