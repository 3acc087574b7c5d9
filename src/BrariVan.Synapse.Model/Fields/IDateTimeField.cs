using System;

namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// DateTime field reference
    /// </summary>
    public interface IDateTimeField : IScalarField
    {
        /// <summary>
        /// Default value
        /// </summary>
        DateTime DefaultValue { get; }
    }
}
