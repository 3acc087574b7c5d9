using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Enumeration field reference
    /// </summary>
    public interface IEnumField : IScalarField
    {
        /// <summary>
        /// Enumeration field reference
        /// </summary>
        IEnumerationReference Enumeration { get; }

        /// <summary>
        /// Default field value which is a name
        /// </summary>
        string DefaultValue { get; }
    }
}
