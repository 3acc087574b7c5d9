/*
 * A window collection with a membership test, add and remove.
 */
namespace GarlaTro.UI.Contracts.Modularity
{
  using GarlaTro.UI.Windows;

  public interface IExternallyManagedWindowsRepository
  {
    bool Contains(IWindow window);
    void Add(IWindow window);
    void Remove(IWindow window);
  }
}
