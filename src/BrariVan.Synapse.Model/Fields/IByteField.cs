namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Unsigned char field reference
    /// </summary>
    public interface IByteField : IScalarField
    {
        /// <summary>
        /// Default value of the byte field
        /// </summary>
        byte DefaultValue { get; }
    }
}
