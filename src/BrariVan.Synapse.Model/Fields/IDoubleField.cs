namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Double field reference
    /// </summary>
    public interface IDoubleField : IScalarField
    {
        /// <summary>
        /// Default value
        /// </summary>
        double DefaultValue { get; }
    }
}
