/*
 * Carries notifications from a browser instance to its host window, each keyed by browserId:
 * title, size, connectivity, window actions, flashing, close and load status.
 */
using System.ServiceModel;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
	[ServiceContract]
	public interface IWebBrowserCallback
	{
        #region Oneway

        [OperationContract(IsOneWay = true)]
		void ChangeTitle(int browserId, string title);

		[OperationContract(IsOneWay = true)]
		void Resize(int browserId, int width, int height);

		[OperationContract(IsOneWay = true)]
		void ConnectivityChecked(int browserId, ConnectivityCheckResultDto connectivityCheckResult);

		[OperationContract(IsOneWay = true)]
		void ApplyWindowAction(int browserId, WebBrowserWindowAction windowAction);

		[OperationContract(IsOneWay = true)]
		void Close(int browserId);

		/// <summary>
		/// Request-reply, unlike the one-way calls around it: the caller waits for the bool saying
		/// whether the host showed the dialog.
		/// </summary>
		[OperationContract]
		bool TryShowDialog(int browserId, WebBrowserDialogDescriptorDto dialogDescriptor);

		[OperationContract(IsOneWay = true)]
		void ChangeFlashing(int browserId, WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor);

		/// <summary>
		/// TryCreateMenuItem and TryRemoveMenuItems also wait for a bool, so the caller learns
		/// whether the host accepted the menu change.
		/// </summary>
		[OperationContract()]
		bool TryCreateMenuItem(int browserId, WebBrowserMenuItemCreateMessageDto itemCreateMessage);

        [OperationContract()]
        bool TryRemoveMenuItems(int browserId, WebBrowserMenuItemKeyMessageDto[] items);

        [OperationContract(IsOneWay = true)]
		void LoadStatusChanged(int browserId, WebBrowserLoadStatusChangedDto loadStatusChangedDescription);

        #endregion
	}
}
