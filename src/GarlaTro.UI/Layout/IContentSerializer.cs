/*
 * Serializes the state of an untyped content object into StateData, asynchronously.
 */
using System.Threading.Tasks;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.Layout
{
    public interface IContentSerializer
    {
        Task<StateData> SerializeState(object content);
    }
}
