/*
 * Contract that asynchronously gathers a snapshot of the machine's system specification.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.Monitoring.ComputerSpec
{
	public interface IComputerSpecificationService
	{
		Task< ISystemSpecification > RetrieveSystemSpecifications();
	}
}
