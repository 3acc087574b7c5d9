/*
 * Contract that asynchronously reads the system utilization settings.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.Monitoring
{
	public interface ISystemUtilizationSettingsReader
	{
		Task< SystemUtilizationSettings > Read();
	}
}
