// Stand-in for the Unity 2 container library's build pipeline (namespace Microsoft.Practices.Unity.ObjectBuilder):
// the built-in strategies and the default constructor selection and build plan.
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.ObjectBuilder2;

namespace Microsoft.Practices.Unity.ObjectBuilder
{
    /// <summary>
    /// Runs only the mapping, lifetime and constructor stages. Unity's build plan also sets
    /// properties marked [Dependency] and calls methods marked [InjectionMethod]; the plan here
    /// leaves both untouched.
    /// </summary>
    internal sealed class BuildKeyMappingPolicy : IBuildKeyMappingPolicy
    {
        private readonly Type _to;
        private readonly string _name;

        public BuildKeyMappingPolicy(Type to, string name)
        {
            _to = to;
            _name = name;
        }

        public NamedTypeBuildKey Map(NamedTypeBuildKey buildKey)
        {
            // An open generic mapping is closed over the requested type's arguments.
            var to = _to.IsGenericTypeDefinition ? _to.MakeGenericType(buildKey.Type.GetGenericArguments()) : _to;
            return new NamedTypeBuildKey(to, _name);
        }
    }

    internal sealed class BuildKeyMappingStrategy : BuilderStrategy
    {
        public override void PreBuildUp(IBuilderContext context)
        {
            var policy = context.Policies.Get<IBuildKeyMappingPolicy>(context.BuildKey);
            if (policy != null)
            {
                context.BuildKey = policy.Map(context.BuildKey);
            }
        }
    }

    internal sealed class LifetimeStrategy : BuilderStrategy
    {
        public override void PreBuildUp(IBuilderContext context)
        {
            var lifetime = GetLifetime(context);
            var existing = lifetime?.GetValue();
            if (existing != null)
            {
                context.Existing = existing;
                context.BuildComplete = true;
            }
        }

        public override void PostBuildUp(IBuilderContext context)
        {
            GetLifetime(context)?.SetValue(context.Existing);
        }

        private static LifetimeManager GetLifetime(IBuilderContext context)
        {
            var key = context.BuildKey;
            var lifetime = context.Policies.Get<LifetimeManager>(key);
            // Unity gives each closed type its own copy of a lifetime manager registered for the
            // open generic. This stub drops that manager instead, so a container-controlled open
            // generic registration builds a new object on every resolve.
            if (lifetime != null && key.Type.IsGenericType && !key.Type.IsGenericTypeDefinition
                && lifetime == context.Policies.Get<LifetimeManager>(new NamedTypeBuildKey(key.Type.GetGenericTypeDefinition(), key.Name)))
            {
                // A lifetime found through the open generic's key is not shared by its closed types.
                return null;
            }
            return lifetime;
        }
    }

    internal sealed class BuildPlanStrategy : BuilderStrategy
    {
        public override void PreBuildUp(IBuilderContext context)
        {
            if (context.Existing == null)
            {
                context.Policies.Get<IBuildPlanPolicy>(context.BuildKey).BuildUp(context);
            }
        }
    }

    /// <summary>Calls the constructor that the constructor selector policy picks, resolving each parameter.</summary>
    internal sealed class ConstructorBuildPlanPolicy : IBuildPlanPolicy
    {
        public void BuildUp(IBuilderContext context)
        {
            if (context.Existing != null)
            {
                return;
            }
            var type = context.BuildKey.Type;
            if (type.IsInterface || type.IsAbstract || type.IsGenericTypeDefinition)
            {
                throw new InvalidOperationException($"The type {type} cannot be constructed. You must configure the container to supply this value.");
            }
            var selector = context.Policies.Get<IConstructorSelectorPolicy>(context.BuildKey);
            // The parameters' resolvers are kept for this build only.
            var resolvers = new PolicyList((PolicyList)context.Policies);
            var selected = selector.SelectConstructor(context, resolvers);
            if (selected == null)
            {
                throw new InvalidOperationException($"The type {type} has no constructor the container can call.");
            }
            var parameters = selected.Constructor.GetParameters();
            var keys = selected.GetParameterKeys();
            var arguments = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var resolver = context.GetOverriddenResolver(parameters[i].ParameterType)
                               ?? resolvers.Get<IDependencyResolverPolicy>(keys[i]);
                arguments[i] = resolver.Resolve(context);
            }
            context.Existing = selected.Constructor.Invoke(arguments);
        }
    }

    /// <summary>
    /// Picks the public constructor marked [InjectionConstructor], else the public constructor with the
    /// most parameters; each parameter resolves by its attribute's resolver or by its type.
    /// </summary>
    public class DefaultUnityConstructorSelectorPolicy : IConstructorSelectorPolicy
    {
        public SelectedConstructor SelectConstructor(IBuilderContext context, IPolicyList resolverPolicyDestination)
        {
            var constructors = context.BuildKey.Type.GetConstructors();
            // Where several public constructors carry [InjectionConstructor], or two constructors
            // share the most parameters, Unity throws InvalidOperationException; this stub takes
            // the first one found.
            var ctor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), false))
                       ?? constructors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null)
            {
                return null;
            }
            var selected = new SelectedConstructor(ctor);
            foreach (var parameter in ctor.GetParameters())
            {
                var key = Guid.NewGuid().ToString();
                var attribute = parameter.GetCustomAttributes(false).OfType<DependencyResolutionAttribute>().FirstOrDefault();
                resolverPolicyDestination.Set(attribute != null ? attribute.CreateResolver(parameter.ParameterType) : new NamedTypeDependencyResolverPolicy(parameter.ParameterType, null), key);
                selected.AddParameterKey(key);
            }
            return selected;
        }
    }
}
