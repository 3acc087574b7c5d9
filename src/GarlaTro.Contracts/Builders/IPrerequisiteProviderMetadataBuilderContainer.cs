namespace GarlaTro.Contracts.Builders
{
    /// <summary>
    /// Defines a builder container for a pre-requisite provider metadata builder.
    /// </summary>
    public interface IPrerequisiteProviderMetadataBuilderContainer
    {
        /// <summary>   Gets the metadata builder. </summary>
        ///
        /// <value> The metadata builder. </value>
        IPrerequisiteProviderMetadataBuilder MetadataBuilder { get; }
    }
}
