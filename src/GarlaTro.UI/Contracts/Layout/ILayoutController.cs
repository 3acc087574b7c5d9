/*
 * Reads the component layouts asynchronously, either as an array or as one layout by key, and
 * asynchronously loads an array of component layouts back.
 */
namespace GarlaTro.UI.Contracts.Layout
{
  using BrariVan.Shell.Contracts.Modularity;
  using BrariVan.Shell.Core.Modularity;
  using System.Threading.Tasks;

  public interface ILayoutController
  {
    Task<UiComponentLayout[]> GetLayoutAsync();

    Task<UiComponentLayout> GetLayoutByIdAsync(UiKey componentId);

    Task LoadLayoutAsync(UiComponentLayout[] components);
  }
}
