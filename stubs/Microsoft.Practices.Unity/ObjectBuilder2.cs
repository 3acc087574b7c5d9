// Stand-in for the ObjectBuilder2 part of the Unity 2 container library (namespace Microsoft.Practices.ObjectBuilder2):
// build keys, the build context, policies and the strategy chain that the code's Unity extensions plug into.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Practices.ObjectBuilder2
{
    /// <summary>A type and an optional registration name.</summary>
    public class NamedTypeBuildKey
    {
        public NamedTypeBuildKey(Type type, string name = null)
        {
            Type = type;
            Name = string.IsNullOrEmpty(name) ? null : name;
        }

        public Type Type { get; }

        public string Name { get; }

        public override bool Equals(object obj)
        {
            var other = obj as NamedTypeBuildKey;
            return other != null && other.Type == Type && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return (Type?.GetHashCode() ?? 0) * 37 + (Name?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return $"Build Key[{Type}, {Name ?? "null"}]";
        }
    }

    public interface IBuilderContext
    {
        NamedTypeBuildKey OriginalBuildKey { get; }

        NamedTypeBuildKey BuildKey { get; set; }

        object Existing { get; set; }

        bool BuildComplete { get; set; }

        IPolicyList Policies { get; }

        /// <summary>Builds another object with the same policies and overrides.</summary>
        object NewBuildUp(NamedTypeBuildKey newBuildKey);

        /// <summary>The resolver that a resolve-time override gives for a dependency of that type, or null.</summary>
        IDependencyResolverPolicy GetOverriddenResolver(Type dependencyType);
    }

    public static class BuilderContextExtensions
    {
        public static T NewBuildUp<T>(this IBuilderContext context, string name = null)
        {
            return (T)context.NewBuildUp(new NamedTypeBuildKey(typeof(T), name));
        }
    }

    public interface IPolicyList
    {
        object Get(Type policyInterface, object buildKey);

        void Set(Type policyInterface, object policy, object buildKey);

        void SetDefault(Type policyInterface, object policy);
    }

    public static class PolicyListExtensions
    {
        public static TPolicyInterface Get<TPolicyInterface>(this IPolicyList policies, object buildKey) where TPolicyInterface : class
        {
            return (TPolicyInterface)policies.Get(typeof(TPolicyInterface), buildKey);
        }

        public static void Set<TPolicyInterface>(this IPolicyList policies, TPolicyInterface policy, object buildKey)
        {
            policies.Set(typeof(TPolicyInterface), policy, buildKey);
        }

        public static void SetDefault<TPolicyInterface>(this IPolicyList policies, TPolicyInterface policy)
        {
            policies.SetDefault(typeof(TPolicyInterface), policy);
        }
    }

    /// <summary>
    /// Policies keyed by policy interface and build key, falling back to the open generic type's key,
    /// then to the parent list, then to the defaults.
    /// </summary>
    public class PolicyList : IPolicyList
    {
        private readonly PolicyList _parent;
        private readonly Dictionary<KeyValuePair<Type, object>, object> _policies = new Dictionary<KeyValuePair<Type, object>, object>();
        private readonly Dictionary<Type, object> _defaults = new Dictionary<Type, object>();

        public PolicyList(PolicyList parent = null)
        {
            _parent = parent;
        }

        public object Get(Type policyInterface, object buildKey)
        {
            buildKey = Normalize(buildKey);
            var policy = GetNoDefault(policyInterface, buildKey);
            var namedKey = buildKey as NamedTypeBuildKey;
            if (policy == null && namedKey != null && namedKey.Type.IsGenericType && !namedKey.Type.IsGenericTypeDefinition)
            {
                policy = GetNoDefault(policyInterface, new NamedTypeBuildKey(namedKey.Type.GetGenericTypeDefinition(), namedKey.Name));
            }
            return policy ?? GetDefault(policyInterface);
        }

        public void Set(Type policyInterface, object policy, object buildKey)
        {
            lock (_policies)
            {
                _policies[new KeyValuePair<Type, object>(policyInterface, Normalize(buildKey))] = policy;
            }
        }

        public void SetDefault(Type policyInterface, object policy)
        {
            lock (_policies)
            {
                _defaults[policyInterface] = policy;
            }
        }

        private object GetNoDefault(Type policyInterface, object buildKey)
        {
            object policy;
            lock (_policies)
            {
                if (_policies.TryGetValue(new KeyValuePair<Type, object>(policyInterface, buildKey), out policy))
                {
                    return policy;
                }
            }
            return _parent?.GetNoDefault(policyInterface, buildKey);
        }

        private object GetDefault(Type policyInterface)
        {
            object policy;
            lock (_policies)
            {
                if (_defaults.TryGetValue(policyInterface, out policy))
                {
                    return policy;
                }
            }
            return _parent?.GetDefault(policyInterface);
        }

        private static object Normalize(object buildKey)
        {
            var type = buildKey as Type;
            return type != null ? new NamedTypeBuildKey(type) : buildKey;
        }
    }

    public interface IBuildPlanPolicy
    {
        void BuildUp(IBuilderContext context);
    }

    public interface IDependencyResolverPolicy
    {
        object Resolve(IBuilderContext context);
    }

    public interface IConstructorSelectorPolicy
    {
        SelectedConstructor SelectConstructor(IBuilderContext context, IPolicyList resolverPolicyDestination);
    }

    /// <summary>Maps a requested build key to the key that is built.</summary>
    public interface IBuildKeyMappingPolicy
    {
        NamedTypeBuildKey Map(NamedTypeBuildKey buildKey);
    }

    /// <summary>The constructor chosen for a build, with the policy keys of its parameters' resolvers.</summary>
    public class SelectedConstructor
    {
        private readonly List<string> _parameterKeys = new List<string>();

        public SelectedConstructor(ConstructorInfo constructor)
        {
            Constructor = constructor;
        }

        public ConstructorInfo Constructor { get; }

        public void AddParameterKey(string newKey)
        {
            _parameterKeys.Add(newKey);
        }

        public string[] GetParameterKeys()
        {
            return _parameterKeys.ToArray();
        }
    }

    /// <summary>Resolves a dependency by building its type under a name.</summary>
    public class NamedTypeDependencyResolverPolicy : IDependencyResolverPolicy
    {
        public NamedTypeDependencyResolverPolicy(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; }

        public string Name { get; }

        public object Resolve(IBuilderContext context)
        {
            return context.NewBuildUp(new NamedTypeBuildKey(Type, Name));
        }
    }

    /// <summary>Remembers which resolver keys belong to a build key.</summary>
    public class DependencyResolverTrackerPolicy
    {
        private readonly List<object> _keys = new List<object>();

        public static void TrackKey(IPolicyList policies, object buildKey, object resolverKey)
        {
            var tracker = policies.Get<DependencyResolverTrackerPolicy>(buildKey);
            if (tracker == null)
            {
                tracker = new DependencyResolverTrackerPolicy();
                policies.Set(tracker, buildKey);
            }
            lock (tracker._keys)
            {
                tracker._keys.Add(resolverKey);
            }
        }
    }

    public abstract class BuilderStrategy
    {
        public virtual void PreBuildUp(IBuilderContext context)
        {
        }

        public virtual void PostBuildUp(IBuilderContext context)
        {
        }
    }

    /// <summary>Calls the selected constructor of the type being built.</summary>
    public class DynamicMethodConstructorStrategy
    {
        /// <summary>
        /// Keeps the built object for the rest of the current resolve where the registration has a
        /// per-resolve lifetime. This stand-in has no per-resolve lifetime, so there is nothing to keep.
        /// </summary>
        public static void SetPerBuildSingleton(IBuilderContext context)
        {
        }
    }
}
