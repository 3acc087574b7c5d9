/*
 * Icons a feedback dialog can show, chosen through IFeedbackViewModel.Icon.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox {
  public enum FeedbackIcon {
    Question,
    Error,
    Warning,
    Success,
    Loading,
    DoorOpen
  }
}
