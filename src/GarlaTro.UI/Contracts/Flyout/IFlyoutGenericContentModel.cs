/*
 * Pairs an action caption with flyout content that reports its result through an event.
 */
namespace GarlaTro.UI.Contracts.Flyout
{
  public interface IFlyoutGenericContentModel
  {
    string ActionText { get; }
    IFlyoutContentWithActions Content { get; }
  }
}
