namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Integer field reference
    /// </summary>
    public interface IIntegerField : IScalarField
    {
        /// <summary>
        /// Default value
        /// </summary>
        int DefaultValue { get; }
    }
}
