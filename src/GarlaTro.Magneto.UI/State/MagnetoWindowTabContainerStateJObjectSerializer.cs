/*
 * Serializes window component state to a Json.NET JObject and back, using the library's default
 * object conversion in both directions and wrapping each result in a completed task. A round trip
 * therefore depends on the state type being readable and constructible under Json.NET's default
 * rules.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using BrariVan.Common;
using GarlaTro.Contracts.Builders;
using GarlaTro.Magneto.UI.Windows;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.UI.State
{
    internal sealed class MagnetoWindowTabContainerStateJObjectSerializer : IFactory<MagnetoWindowComponentState, Task<JObject>>, IFactory<JObject, Task<MagnetoWindowComponentState>>
    {
        public Task<JObject> Create(MagnetoWindowComponentState param)
        {
            return JObject.FromObject(param).FromValue();
        }

        public Task<MagnetoWindowComponentState> Create(JObject param)
        {
            return param.ToObject<MagnetoWindowComponentState>().FromValue();
        }
    }
}
