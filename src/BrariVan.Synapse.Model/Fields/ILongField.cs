namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Long field reference
    /// </summary>
    public interface ILongField : IScalarField
    {
        /// <summary>
        /// Default value
        /// </summary>
        long DefaultValue { get; }
    }
}
