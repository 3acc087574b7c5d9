using System;

namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Base interface for attributes of a message
    /// </summary>
    public interface IMessageAttribute : IAttribute, IEquatable<IMessageAttribute>
    {
    }
}
