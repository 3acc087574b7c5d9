using BrariVan.Synapse.Model.Aggregation;
using System;

namespace BrariVan.Synapse.Model.Validation
{
    /// <summary>
    /// Validates metadata integrity
    /// </summary>
    public interface IValidation
    {
        /// <summary>
        /// Performs standalone validation of metadata tables
        /// </summary>
        /// <param name="metadataSet">Set of metadata to be validated</param>
        /// <remarks>before getting issues, validation should check that metadata set was validated already and return 
        /// empty observable</remarks>
        IObservable<IValidationIssue> Validate(IMetadataSet metadataSet);

        /// <summary>
        /// Performs difference validation of 2 sets of metadata
        /// </summary>
        /// <param name="baseMetadataSet">Original metadata set</param>
        /// <param name="newMetadataSet">New metadata set</param>
       /// <remarks>before getting issues, validation should check that metadata set was validated already and return 
        /// empty observable</remarks>
        IObservable<IValidationIssue> Validate(IMetadataSet baseMetadataSet, IMetadataSet newMetadataSet);
    }
}
