// Stand-in for the Unity 2 container library (namespace Microsoft.Practices.Unity): a small working
// container with registrations, resolve-time overrides, child containers and extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity.ObjectBuilder;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Unlike Unity, whose container interface also exposes its registrations and whose extension
    /// context raises registering events, this stub keeps no list of registrations and raises no
    /// events.
    /// </summary>
    public interface IUnityContainer : IDisposable
    {
        IUnityContainer Parent { get; }

        IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers);

        IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime);

        IUnityContainer AddExtension(UnityContainerExtension extension);

        object Resolve(Type t, string name, params ResolverOverride[] resolverOverrides);

        IUnityContainer CreateChildContainer();
    }

    /// <summary>The generic and shorter forms of the container calls.</summary>
    public static class UnityContainerCallExtensions
    {
        public static IUnityContainer RegisterType<T>(this IUnityContainer container, params InjectionMember[] injectionMembers)
        {
            return container.RegisterType(typeof(T), typeof(T), null, null, injectionMembers);
        }

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, string name, params InjectionMember[] injectionMembers)
        {
            return container.RegisterType(typeof(T), typeof(T), name, null, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name = null, LifetimeManager lifetimeManager = null) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), name, lifetimeManager);
        }

        public static IUnityContainer RegisterInstance<T>(this IUnityContainer container, T instance, string name = null)
        {
            return container.RegisterInstance(typeof(T), name, instance, new ContainerControlledLifetimeManager());
        }

        public static T Resolve<T>(this IUnityContainer container, params ResolverOverride[] overrides)
        {
            return (T)container.Resolve(typeof(T), null, overrides);
        }

        public static T Resolve<T>(this IUnityContainer container, string name, params ResolverOverride[] overrides)
        {
            return (T)container.Resolve(typeof(T), name, overrides);
        }

        public static IUnityContainer AddNewExtension<TExtension>(this IUnityContainer container) where TExtension : UnityContainerExtension, new()
        {
            return container.AddExtension(new TExtension());
        }
    }

    public class ResolutionFailedException : Exception
    {
        public ResolutionFailedException(Type typeRequested, string nameRequested, Exception innerException)
            : base($"Resolution of the dependency failed, type = \"{typeRequested}\", name = \"{nameRequested ?? "(none)"}\": {innerException.Message}", innerException)
        {
            TypeRequested = typeRequested;
            NameRequested = nameRequested;
        }

        public Type TypeRequested { get; }

        public string NameRequested { get; }
    }

    public enum UnityBuildStage
    {
        Setup,
        TypeMapping,
        Lifetime,
        PreCreation,
        Creation,
        Initialization,
        PostInitialization,
    }

    /// <summary>Strategies by stage; a child container starts with its parent's.</summary>
    public class StagedStrategyChain
    {
        private readonly StagedStrategyChain _parent;
        private readonly List<KeyValuePair<UnityBuildStage, BuilderStrategy>> _strategies = new List<KeyValuePair<UnityBuildStage, BuilderStrategy>>();

        public StagedStrategyChain(StagedStrategyChain parent = null)
        {
            _parent = parent;
        }

        public void Add(BuilderStrategy strategy, UnityBuildStage stage)
        {
            lock (_strategies)
            {
                _strategies.Add(new KeyValuePair<UnityBuildStage, BuilderStrategy>(stage, strategy));
            }
        }

        public void AddNew<TStrategy>(UnityBuildStage stage) where TStrategy : BuilderStrategy, new()
        {
            Add(new TStrategy(), stage);
        }

        internal List<KeyValuePair<UnityBuildStage, BuilderStrategy>> All()
        {
            var all = _parent?.All() ?? new List<KeyValuePair<UnityBuildStage, BuilderStrategy>>();
            lock (_strategies)
            {
                all.AddRange(_strategies);
            }
            return all;
        }

        internal BuilderStrategy[] MakeChain()
        {
            // A stable sort keeps the order of addition within a stage.
            return All().Select((p, i) => new { p, i }).OrderBy(x => x.p.Key).ThenBy(x => x.i).Select(x => x.p.Value).ToArray();
        }
    }

    public abstract class ExtensionContext
    {
        public abstract IUnityContainer Container { get; }

        public abstract StagedStrategyChain Strategies { get; }

        public abstract IPolicyList Policies { get; }
    }

    public abstract class UnityContainerExtension
    {
        private IUnityContainer _container;
        private ExtensionContext _context;

        public IUnityContainer Container => _container;

        protected ExtensionContext Context => _context;

        public void InitializeExtension(ExtensionContext context)
        {
            _container = context.Container;
            _context = context;
            Initialize();
        }

        protected abstract void Initialize();
    }

    public abstract class InjectionMember
    {
        public abstract void AddPolicies(Type serviceType, Type implementationType, string name, IPolicyList policies);
    }

    /// <summary>Builds the registered object by calling a delegate.</summary>
    public class InjectionFactory : InjectionMember
    {
        private readonly Func<IUnityContainer, Type, string, object> _factory;

        public InjectionFactory(Func<IUnityContainer, object> factory)
            : this((c, t, n) => factory(c))
        {
        }

        public InjectionFactory(Func<IUnityContainer, Type, string, object> factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }
            _factory = factory;
        }

        public override void AddPolicies(Type serviceType, Type implementationType, string name, IPolicyList policies)
        {
            policies.Set<IBuildPlanPolicy>(new FactoryBuildPlanPolicy(_factory), new NamedTypeBuildKey(implementationType, name));
        }

        private sealed class FactoryBuildPlanPolicy : IBuildPlanPolicy
        {
            private readonly Func<IUnityContainer, Type, string, object> _factory;

            public FactoryBuildPlanPolicy(Func<IUnityContainer, Type, string, object> factory)
            {
                _factory = factory;
            }

            public void BuildUp(IBuilderContext context)
            {
                if (context.Existing == null)
                {
                    var container = context.NewBuildUp<IUnityContainer>();
                    context.Existing = _factory(container, context.BuildKey.Type, context.BuildKey.Name);
                }
            }
        }
    }

    /// <summary>A value given at resolve time in place of what the container would build.</summary>
    public abstract class ResolverOverride
    {
        public abstract IDependencyResolverPolicy GetResolver(IBuilderContext context, Type dependencyType);
    }

    /// <summary>Overrides every dependency of type <typeparamref name="T"/> with one value.</summary>
    public class DependencyOverride<T> : ResolverOverride
    {
        private readonly object _dependencyValue;

        public DependencyOverride(object dependencyValue)
        {
            _dependencyValue = dependencyValue;
        }

        public override IDependencyResolverPolicy GetResolver(IBuilderContext context, Type dependencyType)
        {
            return dependencyType == typeof(T) ? new LiteralValueDependencyResolverPolicy(_dependencyValue) : null;
        }
    }

    public class LiteralValueDependencyResolverPolicy : IDependencyResolverPolicy
    {
        private readonly object _value;

        public LiteralValueDependencyResolverPolicy(object value)
        {
            _value = value;
        }

        public object Resolve(IBuilderContext context)
        {
            return _value;
        }
    }

    /// <summary>Marks a constructor parameter to be resolved by the resolver the attribute creates.</summary>
    public abstract class DependencyResolutionAttribute : Attribute
    {
        public abstract IDependencyResolverPolicy CreateResolver(Type typeToResolve);
    }

    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class InjectionConstructorAttribute : Attribute
    {
    }

    public abstract class LifetimeManager
    {
        public abstract object GetValue();

        public abstract void SetValue(object newValue);
    }

    /// <summary>One instance per container that holds the registration.</summary>
    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        /// <summary>
        /// Unlike Unity's, this manager takes no lock between GetValue and SetValue, so two threads
        /// resolving at once can each build an instance; it also never disposes the value it holds.
        /// </summary>
        private object _value;

        public override object GetValue()
        {
            return _value;
        }

        public override void SetValue(object newValue)
        {
            _value = newValue;
        }
    }

    /// <summary>Builds a <see cref="Lazy{T}"/> whose value is resolved from the container on first use.</summary>
    public class LazyResolveBuildPlanPolicy : IBuildPlanPolicy
    {
        public void BuildUp(IBuilderContext context)
        {
            if (context.Existing != null)
            {
                return;
            }
            var valueType = context.BuildKey.Type.GetGenericArguments()[0];
            var name = context.BuildKey.Name;
            var container = context.NewBuildUp<IUnityContainer>();
            var create = typeof(LazyResolveBuildPlanPolicy).GetMethod(nameof(CreateLazy), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                                                          .MakeGenericMethod(valueType);
            context.Existing = create.Invoke(null, new object[] { container, name });
        }

        private static Lazy<T> CreateLazy<T>(IUnityContainer container, string name)
        {
            return new Lazy<T>(() => (T)container.Resolve(typeof(T), name));
        }
    }

    public class UnityContainer : IUnityContainer
    {
        private readonly UnityContainer _parent;
        private readonly PolicyList _policies;
        private readonly StagedStrategyChain _strategies;
        private readonly List<UnityContainerExtension> _extensions = new List<UnityContainerExtension>();

        public UnityContainer()
            : this(null)
        {
            // Unity's container also sets up array resolution, where resolving T[] returns every
            // named registration of T; this stub's chain has no such stage.
            _strategies.Add(new BuildKeyMappingStrategy(), UnityBuildStage.TypeMapping);
            _strategies.Add(new LifetimeStrategy(), UnityBuildStage.Lifetime);
            _strategies.Add(new BuildPlanStrategy(), UnityBuildStage.Creation);
            _policies.SetDefault<IConstructorSelectorPolicy>(new DefaultUnityConstructorSelectorPolicy());
            _policies.SetDefault<IBuildPlanPolicy>(new ConstructorBuildPlanPolicy());
        }

        private UnityContainer(UnityContainer parent)
        {
            _parent = parent;
            _policies = new PolicyList(parent?._policies);
            _strategies = new StagedStrategyChain(parent?._strategies);
            RegisterInstance(typeof(IUnityContainer), null, this, new ContainerControlledLifetimeManager());
        }

        public IUnityContainer Parent => _parent;

        public IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            if (to == null)
            {
                throw new ArgumentNullException(nameof(to));
            }
            from = from ?? to;
            // Unity throws ArgumentException when non-generic from is not assignable from to. This
            // stub records the mapping anyway, and the mismatch surfaces only as an
            // InvalidCastException in the generic Resolve.
            if (from != to)
            {
                _policies.Set<IBuildKeyMappingPolicy>(new BuildKeyMappingPolicy(to, name), new NamedTypeBuildKey(from, name));
            }
            if (lifetimeManager != null)
            {
                _policies.Set(lifetimeManager, new NamedTypeBuildKey(to, name));
            }
            foreach (var member in injectionMembers ?? new InjectionMember[0])
            {
                member.AddPolicies(from, to, name, _policies);
            }
            return this;
        }

        public IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime)
        {
            // Unity throws ArgumentNullException for a null instance or lifetime; this stub
            // accepts a null instance and replaces a null lifetime with a new
            // ContainerControlledLifetimeManager.
            lifetime = lifetime ?? new ContainerControlledLifetimeManager();
            lifetime.SetValue(instance);
            _policies.Set(lifetime, new NamedTypeBuildKey(t, name));
            return this;
        }

        public IUnityContainer AddExtension(UnityContainerExtension extension)
        {
            _extensions.Add(extension);
            extension.InitializeExtension(new Context(this));
            return this;
        }

        public object Resolve(Type t, string name, params ResolverOverride[] resolverOverrides)
        {
            var context = new BuilderContext(_strategies.MakeChain(), _policies, new NamedTypeBuildKey(t, name), resolverOverrides ?? new ResolverOverride[0]);
            try
            {
                return context.Build();
            }
            catch (Exception ex)
            {
                throw new ResolutionFailedException(t, name, ex);
            }
        }

        public IUnityContainer CreateChildContainer()
        {
            return new UnityContainer(this);
        }

        /// <summary>
        /// Unity's Dispose disposes the container's extensions and the IDisposable objects its
        /// lifetime managers hold; this empty body disposes nothing.
        /// </summary>
        public void Dispose()
        {
        }

        private sealed class Context : ExtensionContext
        {
            private readonly UnityContainer _owner;

            public Context(UnityContainer owner)
            {
                _owner = owner;
            }

            public override IUnityContainer Container => _owner;

            public override StagedStrategyChain Strategies => _owner._strategies;

            public override IPolicyList Policies => _owner._policies;
        }

        private sealed class BuilderContext : IBuilderContext
        {
            private readonly BuilderStrategy[] _chain;
            private readonly ResolverOverride[] _overrides;

            public BuilderContext(BuilderStrategy[] chain, IPolicyList policies, NamedTypeBuildKey buildKey, ResolverOverride[] overrides)
            {
                _chain = chain;
                _overrides = overrides;
                Policies = policies;
                OriginalBuildKey = buildKey;
                BuildKey = buildKey;
            }

            public NamedTypeBuildKey OriginalBuildKey { get; }

            public NamedTypeBuildKey BuildKey { get; set; }

            public object Existing { get; set; }

            public bool BuildComplete { get; set; }

            public IPolicyList Policies { get; }

            public object Build()
            {
                var i = 0;
                for (; i < _chain.Length; i++)
                {
                    _chain[i].PreBuildUp(this);
                    if (BuildComplete)
                    {
                        break;
                    }
                }
                for (i = Math.Min(i, _chain.Length - 1); i >= 0; i--)
                {
                    _chain[i].PostBuildUp(this);
                }
                return Existing;
            }

            public object NewBuildUp(NamedTypeBuildKey newBuildKey)
            {
                return new BuilderContext(_chain, Policies, newBuildKey, _overrides).Build();
            }

            public IDependencyResolverPolicy GetOverriddenResolver(Type dependencyType)
            {
                return _overrides.Select(o => o.GetResolver(this, dependencyType)).FirstOrDefault(r => r != null);
            }
        }
    }
}
