/*
 * Receives analytic reports from the browser side: raw event strings, API events, RAM usage stats
 * and popup launch and close events. Every operation is one-way, so the sender never waits for a
 * reply and never sees a handler failure.
 */
using BrariVan.Toolbar.WebBrowsers.Contracts.Analytic;
using System.ServiceModel;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
	[ServiceContract]
	public interface IAnalyticTrackerCallback
	{
		#region Oneway

		[OperationContract(IsOneWay = true)]
		void RegisterAnalyticEvent(string analyticEvent);

		[OperationContract(IsOneWay = true)]
		void RegisterAPIAnalyticEvent(string @object, string context);

		[OperationContract(IsOneWay = true)]
		void RegisterRamUsageReportEvent(RamUsageStatInfoDto ramUsageStatInfoDto);
		
		[OperationContract(IsOneWay = true)]
		void RegisterPopupLaunch(AppLaunchEventDto appLaunchEventDto);

		[OperationContract(IsOneWay = true)]
		void RegisterPopupClosed(AppClosedEventDto appClosedEventDto);

		#endregion
	}
}
