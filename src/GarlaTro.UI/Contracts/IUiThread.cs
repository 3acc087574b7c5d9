/*
 * A UI thread handle: a numeric id, a closed flag, a TaskFactory, and an asynchronous close.
 */
namespace GarlaTro.UI.Contracts
{
  using System.Threading.Tasks;

  public interface IUiThread
  {
    int Id { get; }
    bool IsClosed { get; }
    TaskFactory TaskFactory { get; }

    Task CloseAsync();
  }
}
