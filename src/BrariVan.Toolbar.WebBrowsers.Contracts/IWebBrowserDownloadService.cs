/*
 * Lets the host cancel a download by browserId and downloadId; the one-way call returns without
 * waiting for the cancel to happen.
 */
using System.ServiceModel;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
	[ServiceContract]
	public interface IWebBrowserDownloadService
	{
        #region Oneway

        [OperationContract(IsOneWay = true)]
		void CancelDownload(int browserId, uint downloadId);

        #endregion
	}
}
