/*
 * Implements both IValidation overloads explicitly, each returning null rather than an observable,
 * so a caller reaching them through the interface gets no stream to subscribe to.
 */
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Validation;
using System;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Synapse.Model.ContractClasses
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseValidationContract : IValidation
    {
        IObservable<IValidationIssue> IValidation.Validate(IMetadataSet baseMetadataSet, IMetadataSet newMetadataSet)
        {
            return null;
        }

        IObservable<IValidationIssue> IValidation.Validate(IMetadataSet metadataSet)
        {
            return null;
        }
    }
}
