using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using System;

namespace BrariVan.Common.Unity
{
    /// <summary>
    /// Adds support for Lazy type through IBuildPlanPolicy
    /// </summary>
    internal class LazySupportExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            // The policy is keyed by the open generic, so every closed Lazy<T> build uses this
            // plan.
            Context.Policies.Set<IBuildPlanPolicy>(new LazyResolveBuildPlanPolicy(), typeof(Lazy<>));
        }
    }
}
