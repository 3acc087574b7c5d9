using System;

namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Base interface for attributes of an enumeration
    /// </summary>
    public interface IEnumerationAttribute : IAttribute, IEquatable<IEnumerationAttribute>
    {
    }
}
