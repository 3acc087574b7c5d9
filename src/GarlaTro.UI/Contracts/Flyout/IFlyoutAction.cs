/*
 * A notifying flyout action: caption text, the FlyoutResult it yields, and primary, cancel and
 * main-group flags.
 */
namespace GarlaTro.UI.Contracts.Flyout
{
  using System.ComponentModel;

  public interface IFlyoutAction : INotifyPropertyChanged
  {
    string Text { get; }
    FlyoutResult Result { get; }
    bool IsPrimary { get; }
    bool IsCancel { get; }
    bool IsMainGroup { get; }
  }
}
