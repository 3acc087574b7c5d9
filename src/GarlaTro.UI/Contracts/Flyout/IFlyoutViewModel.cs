namespace GarlaTro.UI.Contracts.Flyout
{
  using System.ComponentModel;
  using System.Windows.Input;
  using System.Windows.Shapes;

  /// <summary>
  /// Does not necessarily need to be a view model. A flyout should always have an emergency exit
  /// which allows the flyout content to pass back a result to a caller. Thus it should have a
  /// result (FlyoutFinishedCommand or similar).
  /// </summary>
  public interface IFlyoutViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Both content kinds are exposed; which one is set depends on whether SetUserChoiceContent or
    /// SetGenericContent was called.
    /// </summary>
    string ActionText { get; }
    Shape Icon { get; }
    FlyoutResult Result { get; }
    IFlyoutContentWithActions FlyoutGenericContent { get; }
    IFlyoutUserChoiceViewModel FlyoutUserChoiceContent { get; }

    /// <summary>
    /// Controls whether the close button is offered to the user.
    /// </summary>
    bool IsCloseButtonVisible { get; }

    ICommand CloseWindow { get; }

    int WindowWidth { get; }

    void SetUserChoiceContent(IFlyoutContentModel contentModel);
    /// <summary>
    /// Records the result that is returned to the caller of ShowAsync.
    /// </summary>
    void SetFlyoutResult(FlyoutResult result);
    /// <summary>
    /// Notifies the view model that the flyout window has closed.
    /// </summary>
    void FlyoutClosed();
    void SetGenericContent(IFlyoutGenericContentModel contentModel);
  }
}
