/*
 * Contract exposing a setup call and an asynchronous query that returns metric values grouped
 * under two levels of string keys.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.Monitoring
{
	public interface ISystemUtilizationMonitor
	{
		Task< Dictionary< string, Dictionary< string, object > > > GetData();
		void Initialize();
	}
}
