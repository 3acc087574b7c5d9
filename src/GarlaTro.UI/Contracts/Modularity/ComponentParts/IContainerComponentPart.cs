/*
 * Adds and removes components asynchronously; the component type parameter is contravariant.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System.Threading.Tasks;

  public interface IContainerComponentPart<in TComponent>
  {
    Task Add(TComponent component);
    Task Remove(TComponent component);
  }
}
