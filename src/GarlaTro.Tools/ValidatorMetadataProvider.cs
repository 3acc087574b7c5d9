/*
 * Supplies one prerequisite provider that reads the metadata batch stream, a task scheduler and
 * the unhandled-exception strategy from the repository. From them it builds a
 * MetadataValidatorDirector with a MetadataValidator. Building the director subscribes it to the
 * batches, and the same scheduler is given to both the validator and the director.
 */
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Tools.Metadata;

namespace GarlaTro.Tools;

using Application.Contracts;
using Application.Settings;

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
internal sealed class ValidatorMetadataProvider : IMetadataProvider
{
    public IEnumerable<BaseMetadata> GetMetadata()
    {
        yield return PrerequisiteBuilders.WithPrerequisiteProvider()
            .WithContext(repository => new
            {
                Metadata = repository.Get(WellKnownCorePrerequisites.MetadataBatch),
                Scheduler = repository.Get(new Prerequisite<TaskScheduler>()),
                UnhandledStrategy = repository.Get(WellKnownExceptionStrategies.Unhandled),
            })
            .WithInstance(context => new MetadataValidatorDirector(
                    new MetadataValidator(context.Scheduler),
                    context.Metadata,
                    context.UnhandledStrategy,
                    context.Scheduler))
            .Build();
    }
}
