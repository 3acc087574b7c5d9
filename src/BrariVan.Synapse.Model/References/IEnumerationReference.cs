namespace BrariVan.Synapse.Model.References
{
    /// <summary>
    /// Strong reference to an enumeration
    /// </summary>
    public interface IEnumerationReference : IStrongReference
    {
    }
}
