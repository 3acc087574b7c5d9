/*
 * Prepares a launch message for a web bundle by stamping it with a new wait-handler id and with
 * the host and callback pipe addresses. The first time a launch is prepared, it also opens the
 * toolbar's callback service host on the callback address.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.OutProc;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    internal sealed class MagnetoWebBundleLauncher : IMagnetoWebBundleLauncher
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoWebBundleLauncher>();

        private readonly IOutProcServiceHostFactory _outProcServiceHostFactory;
        private readonly IMagnetoWebHostAddresses _magnetoWebHostAddresses;
        /// <summary>
        /// Lazy, so the callback object is created only when first needed; its IsValueCreated flag
        /// also marks whether the host has already been opened.
        /// </summary>
        private readonly Lazy<IToolbarCallbackForMagnetoWeb> _serviceCallback;

        private IOutProcServiceHost _callbackServiceHost;

        public MagnetoWebBundleLauncher(IOutProcServiceHostFactory outProcServiceHostFactory,
            Func<IToolbarCallbackForMagnetoWeb> serviceCallbackFactory,
            IMagnetoWebHostAddresses magnetoWebHostAddresses)
        {
            _outProcServiceHostFactory = outProcServiceHostFactory;
            _magnetoWebHostAddresses = magnetoWebHostAddresses;
            _serviceCallback = new Lazy<IToolbarCallbackForMagnetoWeb>(serviceCallbackFactory);
        }

        public void PrepareMagnetoWebLaunch(ILaunchMessage launchMessage)
        {
            // A new GUID on every call gives each launch its own wait-handler id; any values
            // already stored under these keys are overwritten.
            var waitHandlerId = Guid.NewGuid().ToString();
            launchMessage.Parameters["/WaitHandler"] = waitHandlerId;

            launchMessage.Parameters["/ServiceHost.Address"] = _magnetoWebHostAddresses.GetMagnetoHostAddress();
            launchMessage.Parameters["/ServiceHost.CallbackAddress"] = _magnetoWebHostAddresses.GetCallbackForMagnetoHostAddress();

            Log.InfoFormat("Initializing web browser callback service host");

            // Reading Value creates the callback, so later calls on this launcher skip this block
            // and keep the host opened the first time.
            if (!_serviceCallback.IsValueCreated)
            {
                _callbackServiceHost = CreateCallbackServiceHost(_magnetoWebHostAddresses.GetCallbackForMagnetoHostAddress(), _serviceCallback.Value);
            }
        }

        private IOutProcServiceHost CreateCallbackServiceHost(string callbackForMagnetoHostAddress, IToolbarCallbackForMagnetoWeb toolbarCallbackForMagnetoWeb)
        {
            // The Uri constructor with UriKind.Absolute throws if the address is not an absolute
            // URI.
            var serviceHostConfig = new OutProcServiceHostConfig(new Uri(callbackForMagnetoHostAddress, UriKind.Absolute));
            var outProcServiceHost = _outProcServiceHostFactory.Open(serviceHostConfig, toolbarCallbackForMagnetoWeb);
            return outProcServiceHost;
        }
    }
}
