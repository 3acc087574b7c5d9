/*
 * Reports a download's lifecycle to the host, keyed by browserId and downloadId. DownloadStarted
 * is the only call here that waits for a reply, a string; the other notices are one-way.
 */
using System.ServiceModel;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
	[ServiceContract]
	public interface IWebBrowserDownloadCallback
	{
		#region RR

		[OperationContract()]
		string DownloadStarted(int browserId, uint downloadId, DownloadInfoDto downloadInfoDto);

        #endregion

        #region Oneway

        /// <summary>
        /// A null percentComplete lets an update be sent without a known percentage.
        /// </summary>
        [OperationContract(IsOneWay = true)]
		void DownloadUpdated(int browserId, uint downloadId, int? percentComplete);

		[OperationContract(IsOneWay = true)]
		void DownloadComplete(int browserId, uint downloadId);

		[OperationContract(IsOneWay = true)]
		void DownloadCanceled(int browserId, uint downloadId);

		[OperationContract(IsOneWay = true)]
		void DownloadFailed(int browserId, uint downloadId);

        #endregion
	}
}
