/*
 * User-choice flyout content that notifies changes: a description, all actions plus main and
 * secondary subsets, nested content, and one command whose parameter is the chosen action.
 */
namespace GarlaTro.UI.Contracts.Flyout
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using BrariVan.Common;

  public interface IFlyoutUserChoiceViewModel : INotifyPropertyChanged, IFlyoutContentWithActions
  {
    string Description { get; }
    IEnumerable<IFlyoutAction> Actions { get; }

    IEnumerable<IFlyoutAction> MainActions { get; }
    IEnumerable<IFlyoutAction> SecondaryActions { get; }
    IFlyoutContent FlyoutContent { get; }
    DelegateCommand<IFlyoutAction> UserChoiceCommand { get; }
  }
}
