/*
 * Contract that notifies about unsatisfied system requirements for a named app in a window context
 * and asynchronously returns a SystemRequirementSeverity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.Foundation.Model.SystemInformation
{
    public interface ISystemRequirementsNotificationService
    {
        Task<SystemRequirementSeverity> NotifyUnsatisfied(string appName, IEnumerable<ISystemRequirementDto> requirements, IWindowContextReference windowContext);
    }
}
