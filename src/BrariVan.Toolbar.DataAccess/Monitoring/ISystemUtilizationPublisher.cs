/*
 * Publishes utilization data as a map from outer keys to inner key-value maps.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Monitoring
{
    public interface ISystemUtilizationPublisher
    {
        Task Publish(Dictionary<string, Dictionary<string, object>> utilizationData);
    }
}
