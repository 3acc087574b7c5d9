using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using System;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Common.Unity
{
    /// <summary>
    /// Implements injection mechanism that imports exported types from the repository using the specified prerequisite.
    /// </summary>
    internal sealed class ImportFactory<T> : InjectionMember
    {
        private readonly IBuildPlanPolicy _policy;

        public ImportFactory(Prerequisite<T> prerequisite)
        {
            // One policy instance serves every registration this member is added to.
            _policy = new ImportBuildPlanPolicy(prerequisite);
        }

        public override void AddPolicies(Type serviceType, Type implementationType, string name, IPolicyList policies)
        {
            Guard.ArgumentIsNotNull(implementationType, nameof(implementationType));
            Guard.ArgumentIsNotNull(policies, nameof(policies));

            // The policy is keyed by implementation type and registration name, so it replaces the
            // build plan for exactly that registration.
            policies.Set(typeof(IBuildPlanPolicy), _policy, new NamedTypeBuildKey(implementationType, name));
        }

        /// <summary>
        /// For any registrations of this type, invokes IPrerequisiteRepository and returns the value of certain prerequisite 
        /// that was passed to the constructor.
        /// </summary>
        private sealed class ImportBuildPlanPolicy : IBuildPlanPolicy
        {
            private readonly Prerequisite<T> _prerequisite;

            public ImportBuildPlanPolicy(Prerequisite<T> prerequisite)
            {
                _prerequisite = prerequisite;
            }

            public void BuildUp(IBuilderContext context)
            {
                // A value that is already supplied, for example by a lifetime manager, is kept and
                // the repository is not asked.
                if (context.Existing != null)
                {
                    return;
                }
                // The repository is resolved from the container on each build, not cached.
                var prerequisiteRepository = context.NewBuildUp<IPrerequisiteRepository>();
                context.Existing = prerequisiteRepository.GetValue(_prerequisite);
            }
        }
    }
}
