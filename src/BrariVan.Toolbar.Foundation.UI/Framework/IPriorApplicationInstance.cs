/*
 * WCF service contract through which a later launch passes its command-line arguments and a
 * bring-to-front flag to an earlier instance.
 */
using System.ServiceModel;

namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    [ServiceContract]
    internal interface IPriorApplicationInstance
    {
        [OperationContract]
        void SignalStartupNextInstance(string[] args, bool bringToFront);
    }
}
