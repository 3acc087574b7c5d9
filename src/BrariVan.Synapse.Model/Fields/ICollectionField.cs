namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Collection field reference. Contains a single Entry field instance which is used by
    /// transport to build a collection
    /// </summary>
    public interface ICollectionField : IField
    {
        /// <summary>
        /// Field entry
        /// </summary>
        IField Entry { get; }
    }
}
