namespace BrariVan.Shell.Contracts.Modularity.MetadataReaders
{
    using System;

    using BrariVan.Shell.Contracts.Modularity.Metadata;

    /// <summary>
    /// A metadata visitor used for reading out the parameter type and value
    /// </summary>
    public sealed class ParameterMetadataReader : BaseShallowMetadataVisitor
    {
        /// <summary>
        /// Gets the parameter value, if any
        /// </summary>
        public object ParameterValue { get; private set; }

        /// <summary>
        /// Gets a value indicating whether parameter has value
        /// <remarks>
        /// This flag is required as the parameter value can be null
        /// </remarks>
        /// </summary>
        public bool HasParameterValue { get; private set; }

        /// <summary>
        /// Gets a value indicating whether multiple <see cref="ParameterValueMetadata"/> has been visited
        /// </summary>
        public bool IsMultipleParameterValue { get; private set; }

        /// <summary>
        /// Gets the parameter type, if any
        /// </summary>
        public Type ParameterType { get; private set; }

        /// <summary>
        /// Gets a value indicating whether multiple <see cref="ParameterTypeMetadata"/> has been visited
        /// </summary>
        public bool IsMultipleParameterType { get; private set; }

        /// <inheritdoc />
        public override void Visit(ParameterTypeMetadata metadata)
        {
            // Set to true only when a type was already seen before this one. The last visited type
            // wins.
            IsMultipleParameterType = ParameterType != null;
            ParameterType = metadata.ParameterType;
        }

        /// <inheritdoc />
        public override void Visit(ParameterValueMetadata metadata)
        {
            // A value counts as seen even when it is null, which is why the separate flag exists.
            // The last value wins.
            IsMultipleParameterValue = HasParameterValue;
            HasParameterValue = true;
            ParameterValue = metadata.ParameterValue;
        }
    }
}
