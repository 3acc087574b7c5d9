/*
 * Implements the service provider and the factories taking one to four arguments, all built on the
 * shared resolve in the base class. Each Create resolves TResult under the name the factory was
 * requested with. Each argument becomes a dependency override matched by its declared type and
 * applied only while TResult itself is being built. An argument therefore fills TResult's
 * constructor parameters of that type, but not those of TResult's own dependencies.
 */
using Microsoft.Practices.Unity;
using System;

namespace BrariVan.Common.Unity
{
    internal sealed class UnityServiceProvider<TResult> : BaseUnityServiceProvider<TResult>, IServiceProvider<TResult>, IFactory<TResult>
    {
        public UnityServiceProvider(IUnityContainer container) : base(container) { }

        /// <summary>
        /// Create and GetService return the same result. Whether it is a new or shared instance
        /// depends only on how TResult is registered.
        /// </summary>
        public TResult Create()
        {
            return GetService();
        }

        public TResult GetService()
        {
            // An empty override array resolves TResult exactly as registered.
            return GetService(new ResolverOverride[0]);
        }
    }

    internal sealed class UnityServiceProvider<TParam, TResult> : BaseUnityServiceProvider<TResult>, IFactory<TParam, TResult>
    {
        public UnityServiceProvider(IUnityContainer container) : base(container) { }

        public TResult Create(TParam param)
        {
            Guard.ArgumentIsNotNull(param, nameof(param));

            // Example: for IFactory<string, TResult>, Create("a") supplies "a" for a string
            // constructor parameter of TResult, while a string needed by one of TResult's
            // dependencies is resolved normally.
            return GetService(new ConcreteBuildTypeDependencyOverride<TResult, TParam>(param));
        }
    }

    internal sealed class UnityServiceProvider<TParam1, TParam2, TResult> : BaseUnityServiceProvider<TResult>, IFactory<TParam1, TParam2, TResult>
    {
        public UnityServiceProvider(IUnityContainer container) : base(container) { }

        public TResult Create(TParam1 param1, TParam2 param2)
        {
            Guard.ArgumentIsNotNull(param1, nameof(param1));
            Guard.ArgumentIsNotNull(param2, nameof(param2));
            // Overrides are matched by type rather than position, so the order of TResult's
            // constructor parameters does not have to follow the factory's argument order.
            return GetService(new ConcreteBuildTypeDependencyOverride<TResult, TParam1>(param1), new ConcreteBuildTypeDependencyOverride<TResult, TParam2>(param2));
        }
    }

    internal sealed class UnityServiceProvider<TParam1, TParam2, TParam3, TResult> : BaseUnityServiceProvider<TResult>, IFactory<TParam1, TParam2, TParam3, TResult>
    {
        public UnityServiceProvider(IUnityContainer container) : base(container) { }

        public TResult Create(TParam1 param1, TParam2 param2, TParam3 param3)
        {
            Guard.ArgumentIsNotNull(param1, nameof(param1));
            Guard.ArgumentIsNotNull(param2, nameof(param2));
            Guard.ArgumentIsNotNull(param3, nameof(param3));
            // All arguments pass the guard, in order, before the single resolve call is made.
            return GetService(new ConcreteBuildTypeDependencyOverride<TResult, TParam1>(param1),
                              new ConcreteBuildTypeDependencyOverride<TResult, TParam2>(param2),
                              new ConcreteBuildTypeDependencyOverride<TResult, TParam3>(param3));
        }
    }

    internal sealed class UnityServiceProvider<TParam1, TParam2, TParam3, TParam4, TResult> : BaseUnityServiceProvider<TResult>, IFactory<TParam1, TParam2, TParam3, TParam4, TResult>
    {
        public UnityServiceProvider(IUnityContainer container) : base(container) { }

        public TResult Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4)
        {
            Guard.ArgumentIsNotNull(param1, nameof(param1));
            Guard.ArgumentIsNotNull(param2, nameof(param2));
            Guard.ArgumentIsNotNull(param3, nameof(param3));
            Guard.ArgumentIsNotNull(param4, nameof(param4));
            // Each of the four arguments becomes its own type-matched override limited to
            // TResult's build.
            return GetService(new ConcreteBuildTypeDependencyOverride<TResult, TParam1>(param1),
                              new ConcreteBuildTypeDependencyOverride<TResult, TParam2>(param2),
                              new ConcreteBuildTypeDependencyOverride<TResult, TParam3>(param3),
                              new ConcreteBuildTypeDependencyOverride<TResult, TParam4>(param4));
        }
    }
}
