using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Client;

namespace BrariVan.Synapse
{
    /// <summary>
    /// Provides methods that metadata-driven action handlers map to for the specified action.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public interface IHost1ActionHost {
        /// <summary>
        /// Represents a handler for the 'HandleMultiMachineCall.1' action defined by this application.
        /// </summary>
        /// <param name="message">The <see cref="BlobMessage1"/> message to process.</param>
        /// <param name="invocationContext">The <see cref="IInvocationContext"/> that represents the invocation context within which the invocation occurs.</param>
        [ActionAttribute("BrariVan.Synapse.HandleMultiMachineCall.1")]
        Task<VoidMessage1> HandleMultiMachineCall1(BlobMessage1 message, IInvocationContext invocationContext);
        /// <summary>
        /// Represents a handler for the 'PrepareToShutdown.1' action defined by this application.
        /// </summary>
        /// <param name="message">The <see cref="VoidMessage1"/> message to process.</param>
        /// <param name="invocationContext">The <see cref="IInvocationContext"/> that represents the invocation context within which the invocation occurs.</param>
        [ActionAttribute("BrariVan.Toolbar.PrepareToShutdown.1")]
        Task<VoidMessage1> PrepareToShutdown1(VoidMessage1 message, IInvocationContext invocationContext);
        /// <summary>
        /// Represents a handler for the 'FlushEvents.1' action defined by this application.
        /// </summary>
        /// <param name="message">The <see cref="VoidMessage1"/> message to process.</param>
        /// <param name="invocationContext">The <see cref="IInvocationContext"/> that represents the invocation context within which the invocation occurs.</param>
        [ActionAttribute("BrariVan.Toolbar.FlushEvents.1")]
        Task<VoidMessage1> FlushEvents1(VoidMessage1 message, IInvocationContext invocationContext);
        /// <summary>
        /// Represents a handler for the 'GetApplicationMapStream.1' action defined by this application.
        /// </summary>
        /// <param name="message">The <see cref="VoidMessage1"/> message to process.</param>
        /// <param name="invocationContext">The <see cref="IInvocationContext"/> that represents the invocation context within which the invocation occurs.</param>
        [ActionAttribute("BrariVan.Synapse.GetApplicationMapStream.1")]
        IObservable<ApplicationMapMessage1> GetApplicationMapStream1(VoidMessage1 message, IInvocationContext invocationContext);
        /// <summary>
        /// Represents a handler for the 'GetEventStream.1' action defined by this application.
        /// </summary>
        /// <param name="message">The <see cref="VoidMessage1"/> message to process.</param>
        /// <param name="invocationContext">The <see cref="IInvocationContext"/> that represents the invocation context within which the invocation occurs.</param>
        [ActionAttribute("BrariVan.Synapse.GetEventStream.1")]
        IObservable<EventMessage1> GetEventStream1(VoidMessage1 message, IInvocationContext invocationContext);
    }
}
