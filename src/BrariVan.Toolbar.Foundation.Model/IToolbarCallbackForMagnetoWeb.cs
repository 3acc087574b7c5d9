using System;
using System.ServiceModel;

namespace BrariVan.Toolbar.Foundation.Model
{
    /// <summary>
    /// What the Magneto Web host calls back on the toolbar, over the callback address the toolbar
    /// hands it at launch (/ServiceHost.CallbackAddress). The toolbar's implementation is
    /// ToolbarCallbackForMagnetoWeb.
    /// </summary>
    [ServiceContract]
    public interface IToolbarCallbackForMagnetoWeb
    {
        /// <summary>
        /// Exposed as GetBrowserApplicationDescriptor; waits until the toolbar has launched the
        /// browser app of the entry point instance.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetBrowserApplicationDescriptor(string entryPointInstanceId, AsyncCallback asyncCallback, object asyncState);

        BrowserAppDescriptorDto EndGetBrowserApplicationDescriptor(IAsyncResult completedTask);

        [OperationContract(IsOneWay = true)]
        void OnBrowserClosed(int browserAppId);

        [OperationContract(IsOneWay = true)]
        void OnBrowserReload(int browserAppId);

        [OperationContract(IsOneWay = true)]
        void OpenSupportContacts(int browserAppId);

        [OperationContract(IsOneWay = true)]
        void OnSessionRestartConfirmed();

        [OperationContract(IsOneWay = true)]
        void SaveBrowserWindowDefaultState(string appKey, BrowserWindowStateDto browserWindowState);
    }
}
