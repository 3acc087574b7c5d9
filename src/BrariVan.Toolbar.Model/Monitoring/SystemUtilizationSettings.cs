namespace BrariVan.Toolbar.Model.Monitoring
{
    /// <summary>
    /// The settings that drive system utilization monitoring, as ISystemUtilizationSettingsReader
    /// loads them.
    /// </summary>
    public class SystemUtilizationSettings
    {
    }
}
