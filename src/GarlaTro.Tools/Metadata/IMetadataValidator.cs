using System.Threading.Tasks;

namespace GarlaTro.Tools.Metadata
{
    using Contracts;
    using Contracts.Metadata;

    /// <summary>
    /// Represents a validator of WADK metadata.
    /// </summary>
    public interface IMetadataValidator
    {
        /// <summary>
        /// Gets a collection of <see cref="MetadataValidationException"/> objects that are associated with the specified <paramref name="metadata"/>.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <returns>A task that represents the asynchronous operation.
        /// When the returned task is complete, it returns the collection of <see cref="MetadataValidationException"/> objects.
        /// </returns>
        Task<MetadataValidationException[]> GetErrorsAsync(BaseMetadata metadata);

        /// <summary>
        /// Gets a collection of <see cref="MetadataValidationException"/> objects that are associated with the current batch.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.
        /// When the returned task is complete, it returns the collection of <see cref="MetadataValidationException"/> objects.
        /// </returns>
        Task<MetadataValidationException[]> GetBatchCompletedErrorsAsync();
    }
}
