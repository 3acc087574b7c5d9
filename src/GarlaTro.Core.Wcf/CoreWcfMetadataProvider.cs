/*
 * Registers the WCF host factory and the channel operation provider factory as singletons when the
 * base registration provider calls Initialize.
 */
using System.Diagnostics.CodeAnalysis;
using GarlaTro.Contracts;
using GarlaTro.Core.Wcf.Infrastructure;

namespace GarlaTro.Core.Wcf
{
    [ExcludeFromCodeCoverage]
    sealed class CoreWcfMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            RegisterSingleton<IWcfHostFactory, WcfHostFactory>();
            RegisterSingleton<IServiceChannelOperationProviderFactory, ServiceChannelOperationProviderFactory>();
        }
    }
}
