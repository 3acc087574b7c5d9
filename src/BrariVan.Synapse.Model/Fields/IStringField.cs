namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// String field reference
    /// </summary>
    public interface IStringField : IScalarField
    {
        /// <summary>
        /// Default value
        /// </summary>
        string DefaultValue { get; }
    }
}
