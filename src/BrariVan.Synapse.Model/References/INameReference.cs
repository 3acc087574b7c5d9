using System;

namespace BrariVan.Synapse.Model.References
{
    /// <summary>
    /// Entity name reference. Name can be simple or complex in a form of
    /// &lt;name&gt;:&lt;version&gt;
    /// </summary>
    public interface INameReference : IEquatable<INameReference>
    {
        /// <summary>
        /// Entity name
        /// </summary>
        String Name { get; }
        /// <summary>
        /// Entity version
        /// </summary>
        Int32 Version { get; }
    }
}
