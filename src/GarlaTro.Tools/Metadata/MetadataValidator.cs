/*
 * Validates metadata in two stages that share one dictionary of per-prerequisite entries.
 * GetErrorsAsync walks the metadata with a visitor. Each prerequisite it meets gets an entry, and
 * each prerequisite provider gets a task on the injected scheduler that checks for dependency
 * cycles and records the provider. GetBatchCompletedErrorsAsync then reports missing or duplicate
 * providers from every entry collected so far, so it gives complete results only once the
 * GetErrorsAsync tasks for a batch have finished. Entries are never removed, so they build up
 * across calls.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Core.Metadata;
using GarlaTro.Core.Prerequisites;

namespace GarlaTro.Tools.Metadata;

using Contracts;
using Contracts.Exceptions;
using Contracts.Metadata;
using Contracts.Prerequisites;

/// <summary>
/// Represents a validator for metadata.
/// </summary>
public sealed class MetadataValidator
    : IMetadataValidator
{
    /// <summary>
    /// Keyed by ToProviderKey, so different prerequisite objects that map to the same key share one
    /// entry. It is concurrent because validation tasks may run in parallel and add entries at the
    /// same time.
    /// </summary>
    private readonly ConcurrentDictionary<BasePrerequisite, PrerequisiteProviderValidationInfo> _prerequisiteProviders = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="MetadataValidator" /> class.
    /// </summary>
    public MetadataValidator()
        : this(TaskScheduler.Default)
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="MetadataValidator" /> class.
    /// </summary>
    /// <param name="scheduler">The scheduler.</param>
    public MetadataValidator(TaskScheduler scheduler)
    {
        // Throws before any state is set up when no scheduler is given.
        scheduler.ArgumentIsNotNull();

        _taskFactory = new TaskFactory(scheduler);
    }

    private readonly TaskFactory _taskFactory;

    /// <inheritdoc />
    public Task<MetadataValidationException[]> GetErrorsAsync(BaseMetadata metadata)
    {
        metadata.ArgumentIsNotNull();

        MetadataValidatorVisitor metadataVisitor = new(this);

        metadata.Accept(metadataVisitor);

        // When no provider metadata was visited, a completed empty result is returned and nothing
        // is scheduled.
        if (metadataVisitor.ValidationTasks.Count == 0)
            return ThreadingExtensions.FromValue(new MetadataValidationException[0]);

        // Reading Result inside the continuation rethrows the failure of any validation task, so
        // that task's error faults the combined task.
        return _taskFactory.ContinueWhenAll(metadataVisitor.ValidationTasks.ToArray(), tasks
            => tasks
                .Where(x => x.Result != null)
                .SelectMany(x => x.Result)
                .ToArray());
    }

    /// <inheritdoc />
    public Task<MetadataValidationException[]> GetBatchCompletedErrorsAsync()
        => _taskFactory.StartNew(ValidatePrerequisiteProviders);

    /// <summary>
    /// Adds the prerequisites that this provider requires as dependencies of each prerequisite it
    /// provides, then checks for cycles. Only the first cycle found becomes an error. The provider
    /// is then recorded against each prerequisite, which is later used to detect missing or
    /// duplicate providers.
    /// </summary>
    private MetadataValidationException[] ValidateMetadata(PrerequisiteProviderMetadata metadata)
    {
        UniquePrerequisiteVisitor visitor = new();

        metadata.RequiredPrerequisiteMetadata.Accept(visitor);

        List<MetadataValidationException> validationErrors = new(0);

        var cycles = ValidatePrerequisiteCycles(metadata.Prerequisites, visitor.Prerequisites);

        if (cycles.Length > 0)
            validationErrors.Add(new CyclicPrerequisiteMetadataException(cycles));

        foreach (var prerequisite in metadata.Prerequisites)
        {
            GetProviderInfo(prerequisite)
                .AddProvider(metadata);
        }

        return validationErrors.ToArray();
    }

    /// <summary>
    /// Every entry is included, even prerequisites only seen as requirements, so one with no
    /// provider yields a missing-provider error unless its options exempt it.
    /// </summary>
    private MetadataValidationException[] ValidatePrerequisiteProviders()
        => _prerequisiteProviders.Values.SelectMany(x => x.GetErrors()).ToArray();

    /// <summary>
    /// Registers an entry with no providers, so a required prerequisite that nothing provides is
    /// still reported later.
    /// </summary>
    private void InitializePrerequisiteProvider(BasePrerequisite prerequisite)
    {
        _ = GetProviderInfo(prerequisite);
    }

    /// <summary>
    /// GetProviderInfo is passed in as the lookup, so an entry can reach other entries'
    /// dependencies while searching for cycles.
    /// </summary>
    private PrerequisiteProviderValidationInfo GetProviderInfo(BasePrerequisite prerequisite)
    {
        return _prerequisiteProviders.GetOrAdd(
            prerequisite.ToProviderKey(),
            x => new PrerequisiteProviderValidationInfo(x, GetProviderInfo));
    }

    private BasePrerequisite[] ValidatePrerequisiteCycles(
        IEnumerable<BasePrerequisite> prerequisites,
        IEnumerable<BasePrerequisite> requiredPrerequisites)
    {
        foreach (var prerequisite in prerequisites)
        {
            var providerInfo = GetProviderInfo(prerequisite);

            providerInfo.AddDependencies(requiredPrerequisites);

            var cycles = providerInfo.ValidateCycles();

            // Returns at the first prerequisite whose dependency graph contains a cycle back to
            // itself.
            if (cycles.Length > 0)
                return cycles;
        }

        return [];
    }

    private sealed class MetadataValidatorVisitor
        : BaseMetadataVisitor
    {
        private readonly MetadataValidator _owner;

        public MetadataValidatorVisitor(MetadataValidator owner)
        {
            _owner = owner;
        }

        public List<Task<MetadataValidationException[]>> ValidationTasks { get; } = [];

        private TaskFactory TaskFactory => _owner._taskFactory;

        public override void VisitLeave(BasePrerequisite metadata)
        {
            _owner.InitializePrerequisiteProvider(metadata);
        }

        /// <summary>
        /// Validation runs as a separate task per provider on the owner's scheduler, so results for
        /// each provider are collected independently.
        /// </summary>
        public override void VisitLeave(PrerequisiteProviderMetadata metadata)
        {
            ValidationTasks.Add(TaskFactory
                .StartNew(() => _owner.ValidateMetadata(metadata)));
        }
    }
}
