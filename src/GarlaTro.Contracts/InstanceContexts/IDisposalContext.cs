using System;

namespace GarlaTro.Contracts.InstanceContexts
{
    /// <summary>
    /// Provides a pre-requisite disposal context.
    /// </summary>
    public interface IDisposalContext : IInstanceContext
    {
        /// <summary>
        /// Subscribes an instance context to this disposable context.
        /// </summary>
        /// <param name="target">The target instance context subscription.</param>
        void Subscribe(IDisposable target);
    }
}
