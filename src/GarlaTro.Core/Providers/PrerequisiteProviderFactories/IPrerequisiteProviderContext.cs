/*
 * Gathers what creating a prerequisite provider draws on: scheduler, prerequisite, metadata,
 * callback context and instance context factory.
 */
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
    internal interface IPrerequisiteProviderContext
    {
        TaskScheduler Scheduler { get; }
        BasePrerequisite Prerequisite { get; }
        PrerequisiteProviderMetadata Metadata { get; }
        IPrerequisiteCallbackContext CallbackContext { get; }
        IInstanceContextFactory InstanceContextFactory { get; }        
    }
}
