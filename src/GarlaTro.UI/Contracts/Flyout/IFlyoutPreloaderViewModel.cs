namespace GarlaTro.UI.Contracts.Flyout
{
  /// <summary>
  /// Placeholder content shown in a flyout while its real content loads.
  /// </summary>
  public interface IFlyoutPreloaderViewModel : IFlyoutContentWithActions
  {
  }
}
