/*
 * Registers a build plan that takes the implementation type's value from the
 * IPrerequisiteRepository resolved from the container, rather than constructing it. An unnamed
 * registration asks for the plain prerequisite of that type. A named registration asks for a keyed
 * prerequisite whose key is the registration name.
 */
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using System;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Common.Unity
{
    public class PrerequisiteInjectionFactory : InjectionMember
    {
        public override void AddPolicies(Type serviceType, Type implementationType, string name, IPolicyList policies)
        {
            Guard.ArgumentIsNotNull(implementationType, nameof(implementationType));
            Guard.ArgumentIsNotNull(policies, nameof(policies));
            // The policy is generic over the implementation type, which is known only at
            // registration time, so it is created by reflection.
            IBuildPlanPolicy policy = (IBuildPlanPolicy)Activator.CreateInstance(typeof(PrerequisiteInjectionBuildPlanPolicy<>).MakeGenericType(implementationType));
            policies.Set(policy, new NamedTypeBuildKey(implementationType, name));
        }

        /// <summary>
        /// For any registrations of this type, invokes IPrerequisiteRepository and returns the value of certain prerequisite 
        /// that was passed to the constructor.
        /// </summary>
        private class PrerequisiteInjectionBuildPlanPolicy<T> : IBuildPlanPolicy
        {
            public void BuildUp(IBuilderContext context)
            {
                // If an earlier step already supplied an object, that object is kept and the
                // repository is not asked.
                if (context.Existing == null)
                {
                    var prereqRepo = context.NewBuildUp<IPrerequisiteRepository>();
                    if (context.BuildKey.Name == null)
                    {
                        context.Existing = prereqRepo.GetValue(new Prerequisite<T>());
                    }
                    else
                    {
                        context.Existing = prereqRepo.GetValue(new KeyedPrerequisite<string, T>(context.BuildKey.Name));
                    }
                    // This marks the fetched value as the single instance for the rest of the
                    // current build, so it is reused within the same resolve.
                    DynamicMethodConstructorStrategy.SetPerBuildSingleton(context);
                }
            }
        }
    }
}
