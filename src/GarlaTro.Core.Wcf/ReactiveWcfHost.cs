/*
 * ServiceHost whose service objects, service behaviors and contract behaviors all come from a
 * prerequisite repository. The base constructor builds the service description first, so
 * ImplementedContracts is filled by the time the body runs. The repository's service behaviors go
 * on the description, its contract behaviors go on every contract, and finally each contract gets
 * one ReactiveContractBehavior.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

using BrariVan.Common;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Wcf
{
    internal sealed class ReactiveWcfHost : ServiceHost
    {
        public ReactiveWcfHost(IPrerequisiteRepository repository, Type serviceType, params Uri[] baseAddresses)
            : base(serviceType, baseAddresses)
        {
            Guard.ArgumentIsNotNull(repository, "repository");

            ApplyServiceBehaviors(repository);
            ApplyContractBehaviors(repository);

            foreach (var contractDescription in ImplementedContracts.Values)
            {
                // Each contract gets its own instance provider keyed to its contract type, so a
                // service implementing two contracts resolves each one separately.
                var behavior = new ReactiveContractBehavior(new ReactiveInstanceProvider(repository, contractDescription.ContractType));
                contractDescription.Behaviors.Add(behavior);
            }
        }

        private void ApplyContractBehaviors(IPrerequisiteRepository container)
        {
            var behaviors = container.GetValue(new MultiplePrerequisite<IContractBehavior>());

            foreach (var behavior in behaviors)
                foreach (var contractDescription in ImplementedContracts.Values)
                    contractDescription.Behaviors.Add(behavior);
        }

        private void ApplyServiceBehaviors(IPrerequisiteRepository container)
        {
            var behaviors = container.GetValue(new MultiplePrerequisite<IServiceBehavior>());

            foreach (var behavior in behaviors)
                Description.Behaviors.Add(behavior);
        }
    }
}
