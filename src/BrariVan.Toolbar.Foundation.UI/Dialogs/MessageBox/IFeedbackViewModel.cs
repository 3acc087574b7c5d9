/*
 * Feedback dialog contract. ApplyUserMessage fills it from a UserMessage, and it exposes a title,
 * a message, primary and secondary buttons, an icon and links.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox {
  public interface IFeedbackViewModel : IDialogViewModel {
    void ApplyUserMessage(UserMessage sendingLogsMessage);

    IFeedbackViewLink[] FeedbackViewLinks { get; }

    ICommand PrimaryCommand { get; }

    ICommand SecondaryCommand { get; }
    string MessageTitle { get; }
    string Message { get; }
    string PrimaryButtonText { get; }
    string SecondaryButtonText { get; }
    FeedbackIcon Icon { get; }
    /// <summary>
    /// Parameterless notification that the view model's content was updated.
    /// </summary>
    event System.Action ViewModelUpdated;
  }
}
