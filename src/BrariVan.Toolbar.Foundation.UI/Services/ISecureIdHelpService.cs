using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services
{
    /// <summary>
    /// Help about SecureId.
    /// </summary>
    public interface ISecureIdHelpService
    {
        /// <summary>
        /// Opens the SecureId infographic
        /// </summary>
        Task ShowInfographic();
    }
}
