using GarlaTro.Application.Core.Logging;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Logging;

namespace GarlaTro.Application.MetadataProviders
{
    /// <summary>
    ///     The class LogContextProviderStubMetadataProvider registers log context provider stub.
    /// </summary>
    internal sealed class LogContextProviderStubMetadataProvider : BaseRegistrationMetadataProvider
    {
        /// <summary>
        /// Registering this provider replaces correlation-aware logging context with a stub that
        /// neither records nor propagates anything.
        /// </summary>
        protected override void Initialize()
        {
            // As a singleton, one stub instance is shared by every consumer of the log context
            // provider interface.
            RegisterSingleton<ILogContextProvider, LogContextProviderStub>();
        }
    }
}
