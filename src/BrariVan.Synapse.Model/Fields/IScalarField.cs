namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Scalar field interface. Defines if there is a default value set
    /// </summary>
    public interface IScalarField : IField
    {
        /// <summary>
        /// True if fiels has a default value, false if not
        /// </summary>
        bool HasDefaultValue { get; }
    }
}
