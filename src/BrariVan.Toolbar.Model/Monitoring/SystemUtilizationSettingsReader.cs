using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.Monitoring
{
    /// <summary>
    /// Gives the settings of system utilization monitoring; the toolbar keeps none of its own yet,
    /// so each read gives the defaults.
    /// </summary>
    internal class SystemUtilizationSettingsReader : ISystemUtilizationSettingsReader
    {
        public Task<SystemUtilizationSettings> Read()
        {
            return Task.FromResult(new SystemUtilizationSettings());
        }
    }
}
