/*
 * Builds remote menu view models: Create wraps a channel provider in a fresh proxy, then creates
 * the view model from that proxy, the menu version and the UI task factory stored here.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal sealed class RemoteMenuFactory : IRemoteMenuFactory
    {
        private readonly TaskFactory _uiTaskFactory;

        public RemoteMenuFactory(
            TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(uiTaskFactory, "uiTaskFactory");

            _uiTaskFactory = uiTaskFactory;
        }

        public IRemoteMenuViewVm Create(
            IChannelOperationProvider<INativeHandleContractService> channelOperationProvider,
            int menuVersion)
        {
            // A new proxy is made on every Create call, so no two view models share a proxy.
            var proxy = new NativeHandleContractWcfProxy(channelOperationProvider);
            return new RemoteMenuViewVm(proxy, menuVersion, _uiTaskFactory);
        }
    }
}
