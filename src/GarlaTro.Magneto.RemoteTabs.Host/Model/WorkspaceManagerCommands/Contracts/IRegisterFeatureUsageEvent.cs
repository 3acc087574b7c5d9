/*
 * Contract that records one feature-usage event described by a DTO.
 */
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    public interface IRegisterFeatureUsageEvent
    {
        void Execute(FeatureUsageEventDto featureUsageEventDto);
    }
}
