/*
 * Handle to a built message box that can be shown or closed, either synchronously or as tasks.
 */
namespace BrariVan.Shell.Contracts {
  using System.Threading.Tasks;
  using System.Windows;

  public interface IMessageBox {
    MessageBoxResult Show();

    Task<MessageBoxResult> ShowAsync();

    void Close();

    Task CloseAsync();
  }
}
