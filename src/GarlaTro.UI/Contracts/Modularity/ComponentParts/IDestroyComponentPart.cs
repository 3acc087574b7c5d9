/*
 * Destroys a component through a single parameterless call.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
    public interface IDestroyComponentPart
    {
        void Destroy();
    }
}
