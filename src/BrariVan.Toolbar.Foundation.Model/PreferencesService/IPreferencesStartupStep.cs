/*
 * Declares one async Perform step for preference startup.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService
{
    public interface IPreferencesStartupStep
    {
        Task Perform();        
    }
}
