using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace GarlaTro.Magneto.Ambassador.RelatedApplications
{
    /// <summary>
    /// Controller type declared by the related-applications menu region; the menu factory
    /// accepts only metadata that declares it.
    /// </summary>
    public interface IRelatedApplicationsMenuComponentController : IRegionController
    {
    }
}
