namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Byte array field reference
    /// </summary>
    public interface IBlobField : IScalarField
    {
        /// <summary>
        /// Default value
        /// </summary>
        byte[] DefaultValue { get; }
    }
}
