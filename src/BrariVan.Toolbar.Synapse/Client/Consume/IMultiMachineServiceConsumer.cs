using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Synapse.Client.Provide;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    /// <summary>
    ///     The MultiMachineServiceActionHost representing the ActionHost interface
    /// </summary>
    public interface IMultiMachineServiceConsumer
    {
        /// <summary>
        ///     Process the incoming call from another broker
        /// </summary>
        /// <param name="bytes">A byte array with the serialized request data.</param>
        Task HandleMultiMachineCall(byte[] bytes);
    }
}
