namespace BrariVan.Synapse.Model.References
{
    /// <summary>
    /// Strong reference to an application
    /// </summary>
    public interface IApplicationReference : IStrongReference
    {
    }
}
