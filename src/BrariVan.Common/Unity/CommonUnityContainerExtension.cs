using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using System;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Common.Unity
{
    /// <summary>
    /// Provides common container extensions that should be used regardless the project type, business, UI etc.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CommonUnityContainerExtension : UnityContainerExtension
    {
        /// <summary>
        /// Registers the container-backed service providers and factories, the child-container
        /// provider under the "UnityChild" name, Lazy support and the constructor selection.
        /// </summary>
        protected override void Initialize()
        {
            // A named provider or factory is built from its unnamed registration; the name stays on
            // the original build key and is handed to the provider after it is built.
            Context.Strategies.Add(new FilterByNamedTypeBuildKeyBuilderStrategy(IgnoreRegisteredNameUnityBuilderStrategyBuildKeyFilter), UnityBuildStage.Setup);
            Context.Strategies.Add(new ContextInjectionUnityBuilderStrategy<IContextInjectionTarget>((target, context) => target.Context = context), UnityBuildStage.PostInitialization);
            Context.Policies.SetDefault<IConstructorSelectorPolicy>(new InternalConstructorSelectorPolicy());

            Container.RegisterType(typeof(IServiceProvider<>), typeof(UnityServiceProvider<>), null, null);
            Container.RegisterType(typeof(IFactory<>), typeof(UnityServiceProvider<>), null, null);
            Container.RegisterType(typeof(IFactory<,>), typeof(UnityServiceProvider<,>), null, null);
            Container.RegisterType(typeof(IFactory<,,>), typeof(UnityServiceProvider<,,>), null, null);
            Container.RegisterType(typeof(IFactory<,,,>), typeof(UnityServiceProvider<,,,>), null, null);
            Container.RegisterType(typeof(IFactory<,,,,>), typeof(UnityServiceProvider<,,,,>), null, null);
            Container.RegisterType(typeof(IServiceProvider<>), typeof(UnityChildServiceProvider<>), "UnityChild", null);

            Container.AddExtension(new LazySupportExtension());
        }

        /// <summary>
        /// Returns true for all named IServiceProvider, IFactory<> and IFactory<,,...> keys which are corresponding IContextInjectionTarget.
        /// </summary>
        internal static bool IgnoreRegisteredNameUnityBuilderStrategyBuildKeyFilter(NamedTypeBuildKey key)
        {
            // Unnamed keys, the "UnityChild" name and non-generic types are never matched.
            if (string.IsNullOrEmpty(key.Name)
                || key.Name == "UnityChild"
                || !key.Type.IsGenericType)
            {
                return false;
            }
            var keyTypeDefinition = key.Type.GetGenericTypeDefinition();
            // Matches service providers and factories with zero to four arguments; IFactory<,,,,>
            // is the four-argument form. A factory with five arguments would need its own entry
            // here.
            return keyTypeDefinition == typeof(IServiceProvider<>)
                || keyTypeDefinition == typeof(IFactory<>)
                || keyTypeDefinition == typeof(IFactory<,>)
                || keyTypeDefinition == typeof(IFactory<,,>)
                || keyTypeDefinition == typeof(IFactory<,,,>)
                || keyTypeDefinition == typeof(IFactory<,,,,>);
        }
    }
}
