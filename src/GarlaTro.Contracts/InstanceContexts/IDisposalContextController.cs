using System.Threading.Tasks;

namespace GarlaTro.Contracts.InstanceContexts
{
    /// <summary>
    /// Provides a controller for a pre-requisite instance context.
    /// </summary>
    /// <remarks>
    /// A typical implementation should provide reference counting
    /// in a multi-threaded environment.
    /// </remarks>
    public interface IDisposalContextController : IInstanceContextScope
    {
        /// <summary>
        /// Gets the disposal context.
        /// </summary>
        IDisposalContext Context { get; }

        /// <summary>
        /// Disposes all instances in this context and close all subcribed
        /// sub scopes.
        /// </summary>
        Task CloseAsync();
    }
}
