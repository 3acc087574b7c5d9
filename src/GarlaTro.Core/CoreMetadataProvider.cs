/*
 * Supplies the metadata that registers core services and core prerequisite providers. These are
 * built from the repository, task scheduler and metadata stream given to the constructor, plus
 * objects derived from them. Each item comes from a builder whose instance factory runs only when
 * that factory is invoked. The provider entries also declare which prerequisite keys they handle.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Core.Context;
using GarlaTro.Core.InstanceContexts;
using GarlaTro.Core.PrerequisiteProviders;

namespace GarlaTro.Core
{
    /// <summary>
    /// Provides metadata for all well-known core prerequisites
    /// </summary>
    public sealed class CoreMetadataProvider : IMetadataProvider
    {
        private readonly IPrerequisiteRepository _repository;
        private readonly IObservable<BaseMetadata> _metadataProvider;
        private readonly TaskScheduler _scheduler;


        public CoreMetadataProvider( IPrerequisiteRepository repository, IObservable<BaseMetadata> metadataProvider, TaskScheduler scheduler )
        {
            Guard.ArgumentIsNotNull( scheduler, "scheduler" );
            Guard.ArgumentIsNotNull( repository, "repository" );
            Guard.ArgumentIsNotNull( metadataProvider, "metadataProvider" );

            _repository = repository;
            _metadataProvider = metadataProvider;
            _scheduler = scheduler;
        }

        /// <summary>
        /// An iterator: the builders run only as the sequence is enumerated, and every enumeration
        /// produces fresh metadata objects.
        /// </summary>
        public IEnumerable<BaseMetadata> GetMetadata()
        {
            yield return new PrerequisiteBuilder()
                .WithInstance( _ => _repository )
                .Build();

            yield return new PrerequisiteBuilder()
                .WithInstance( _ => _scheduler )
                .Build();

            yield return new PrerequisiteBuilder()
                .WithInstance( _ => _metadataProvider )
                .Build();

            // A new TaskFactory over the constructor's scheduler is created each time this factory
            // runs.
            yield return new PrerequisiteBuilder()
                .WithInstance( _ => new TaskFactory( _scheduler ) )
                .Build();

            yield return new PrerequisiteBuilder()
                .WithInstance( _ => InstanceContextFactory.Default )
                .Build();

            yield return new PrerequisiteBuilder()
                .WithInstance( _ => new ApplicabilityDescriptorProvider() )
                .Build();

            // One provider instance serves both the metadata-batch and the metadata-processed
            // keys, reading the same metadata stream this class was given.
            yield return new PrerequisiteProviderBuilder()
                .WithInstance(
                    _ => new OrderedMetadataProvider( _metadataProvider, _scheduler ) )
                .Handles( WellKnownCorePrerequisites.MetadataBatch )
                .Handles( WellKnownCorePrerequisites.MetadataProcessed )
                .Build();

            // The value and context providers both use InstanceContextFactory.Default, the same
            // factory registered above.
            yield return new PrerequisiteProviderBuilder()
                .WithInstance(
                    _ => new ValuePrerequisiteProvider( _repository, InstanceContextFactory.Default, _scheduler ) )
                .Handles( PrerequisiteExtensions.ValuePrerequisiteProvideKey )
                .Build();

            yield return new PrerequisiteProviderBuilder()
                .WithInstance(
                    _ => new ContextPrerequisiteProvider( InstanceContextFactory.Default ) )
                .Handles( PrerequisiteExtensions.ContextPrerequisiteProviderKey )
                .Build();
        }
    }
}
