using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Message field reference
    /// </summary>
    public interface IMessageField : IField
    {
        /// <summary>
        /// Message reference
        /// </summary>
        IMessageReference Message { get; }
    }
}
