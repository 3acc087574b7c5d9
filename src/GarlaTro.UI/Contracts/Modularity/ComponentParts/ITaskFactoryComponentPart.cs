/*
 * Exposes a component's TaskFactory, read-only.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System.Threading.Tasks;

  public interface ITaskFactoryComponentPart
  {
    TaskFactory TaskFactory { get; }
  }
}
