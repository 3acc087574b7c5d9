namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Boolean field reference
    /// </summary>
    public interface IBooleanField : IScalarField 
    {
        /// <summary>
        /// Default value
        /// </summary>
        bool DefaultValue { get; }
    }
}
