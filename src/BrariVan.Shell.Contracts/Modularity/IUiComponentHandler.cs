/*
 * Callback run asynchronously with a component handler context.
 */
namespace BrariVan.Shell.Contracts.Modularity {
  using System.Threading.Tasks;

  public interface IUiComponentHandler {
    Task HandleAsync(IUiComponentHandlerContext context);
  }
}
