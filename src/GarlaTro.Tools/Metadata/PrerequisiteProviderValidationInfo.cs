/*
 * Holds validation state for one prerequisite key: the providers that supply it and the
 * prerequisites those providers require. It searches for dependency cycles by looking up other
 * entries through the lookup function. It reports a missing provider when there are none, or a
 * duplicate when several providers' requirement expressions can be true at once. The lists are
 * locked because concurrent validation tasks add to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Core;
using GarlaTro.Core.Prerequisites;

namespace GarlaTro.Tools.Metadata;

using Contracts;
using Contracts.Exceptions;
using Contracts.Metadata;
using Contracts.Prerequisites;

internal sealed class PrerequisiteProviderValidationInfo
{
    public PrerequisiteProviderValidationInfo(
        BasePrerequisite prerequisite,
        Func<BasePrerequisite, PrerequisiteProviderValidationInfo> providerFunc)
    {
        _prerequisite = prerequisite;
        _providerFunc = providerFunc;

        _dependencies = [];

        _providers = [];
    }

    private readonly BasePrerequisite _prerequisite;
    private readonly Func<BasePrerequisite, PrerequisiteProviderValidationInfo> _providerFunc;
    private readonly List<BasePrerequisite> _dependencies;
    private readonly List<PrerequisiteProviderMetadata> _providers;

    private int Count { get { lock (_providers) { return _providers.Count; } } }

    public void AddProvider(PrerequisiteProviderMetadata providerMetadata)
    {
        lock (_providers)
        {
            _providers.Add(providerMetadata);
        }
    }

    public void AddDependencies(IEnumerable<BasePrerequisite> dependencies)
    {
        lock (_dependencies)
        {
            foreach (var dependency in dependencies)
            {
                _dependencies.Add(dependency.ToProviderKey());
            }
        }
    }
    
    public IEnumerable<MetadataValidationException> GetErrors()
    {
        // Prerequisites with this option produce no errors here at all, neither missing nor
        // duplicate.
        if (_prerequisite.Options.HasFlag(PrerequisiteOptions.ExceptionWhenMissing))
            yield break;

        // A single provider is never an error. Several providers are an error only when
        // HasDuplicates finds an overlap.
        if (Count == 0)
        {
            yield return new MissingPrerequisiteProviderException(_prerequisite);
        }
        else if (Count > 1 && HasDuplicates())
        {
            yield return new DuplicatePrerequisiteProviderException(_prerequisite, GetProviderDescription());
        }
    }

    /// <summary>
    /// Depth-first search from this prerequisite's dependencies, in which each stack node links
    /// back toward the root. Example: A depends on B and B depends on A. The node B→A is popped,
    /// B's dependency A is pushed as A→B→A, and that is popped and matches, so the result is [A, B,
    /// A].
    /// </summary>
    public BasePrerequisite[] ValidateCycles()
    {
        // Each dependency is pushed at most once, so the search ends even when a cycle exists that
        // does not pass through this prerequisite.
        HashSet<BasePrerequisite> prerequisites = [];

        Stack<PrerequisiteParent> prerequisiteParents = new(GetDependencies()
            .Select(x => new PrerequisiteParent(x, new PrerequisiteParent(_prerequisite, null))));
        
        while (prerequisiteParents.Count != 0)
        {
            var parent = prerequisiteParents.Pop();
            
            var prerequisite = parent.Prerequisite;

            if (_prerequisite.Equals(prerequisite))
            {
                var cycles = new List<BasePrerequisite> { _prerequisite };

                do
                {
                    parent = parent.Parent;
                    
                    cycles.Add(parent.Prerequisite);
                } while (parent.Parent != null);

                return cycles.ToArray();
            }
            
            // The lookup creates an empty entry for an unseen prerequisite, so a node with no
            // recorded dependencies simply ends that branch.
            var dependencies = _providerFunc
                .Invoke(prerequisite)
                .GetDependencies();

            foreach (var dependency in dependencies)
            {
                if (prerequisites.Add(dependency))
                    prerequisiteParents.Push(new PrerequisiteParent(dependency, parent));
            }
        }

        return [];
    }

    private BasePrerequisite[] GetDependencies()
    {
        lock (_dependencies)
        {
            return _dependencies.ToArray();
        }
    }

    /// <summary>
    /// Enumerates every true/false assignment of the prerequisites named in the providers'
    /// requirement expressions. It returns true as soon as two expressions are true under the same
    /// assignment. Example: providers requiring X and requiring Y both hold when X and Y are true.
    /// If no prerequisites are named at all, it returns true without evaluating.
    /// </summary>
    private bool HasDuplicates()
    {
        var requiredExpressions = GetProviderRequiredExpressions();

        UniquePrerequisiteExpressionVisitor prerequisiteVisitor = new();

        foreach (var requiredExpression in requiredExpressions)
        {
            requiredExpression.Accept(prerequisiteVisitor);
        }

        if (prerequisiteVisitor.Prerequisites.Count == 0)
            return true;

        var theory = new PrerequisiteTheory(prerequisiteVisitor.Prerequisites);

        PrerequisiteExpressionEvaluator evaluator = new(System.Threading.Tasks.TaskScheduler.Default, System.Threading.CancellationToken.None);

        foreach (var provider in theory)
        {
            // Records whether an earlier provider's expression was already true for this
            // assignment. It is reset for each assignment.
            bool hadDuplicates = false;

            foreach (var requiredExpression in requiredExpressions)
            {
                bool result = evaluator.Evaluate(requiredExpression, provider.GetValue);

                if (result && hadDuplicates)
                    return true;

                hadDuplicates |= result;
            }
        }
        
        return false;
    }

    private BasePrerequisiteExpression[] GetProviderRequiredExpressions()
    {
        lock (_providers)
        {
            return _providers.Select(x => x.RequiredPrerequisiteMetadata.Expression).ToArray();
        }
    }

    /// <summary>
    /// Lists each provider's description on its own line, for the duplicate-provider error.
    /// </summary>
    private string GetProviderDescription()
    {
        PrerequisiteProviderMetadata[] providerArray;
        
        lock (_providers)
        {
            providerArray = _providers.ToArray();
        }

        var providerDescriptionArray = new string[_providers.Count];

        for (var index = 0; index < providerArray.Length; index++)
        {
            providerDescriptionArray[index] = MetadataExtensions.GetDescription(providerArray[index]);
        }

        return string.Join(Environment.NewLine, providerDescriptionArray);
    }
    
    /// <summary>
    /// Immutable link from a prerequisite to the node it was reached from, so the cycle path can be
    /// rebuilt from the matching node.
    /// </summary>
    private class PrerequisiteParent
    {
        private readonly BasePrerequisite _prerequisite;
        private readonly PrerequisiteParent _parent;

        public PrerequisiteParent(BasePrerequisite prerequisite, PrerequisiteParent parent)
        {
            _prerequisite = prerequisite;
            _parent = parent;
        }

        public BasePrerequisite Prerequisite => _prerequisite;

        public PrerequisiteParent Parent => _parent;
    }
}
