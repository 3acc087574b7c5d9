/*
 * Opens a WCF host for the given service when it is built and closes it on Dispose. The host is
 * created only when the ambassador id holds a non-blank value, so without one the object does
 * nothing in either step.
 */
using System;
using System.ServiceModel;

using BrariVan.Common;

using GarlaTro.Magneto.Ambassador.Contracts.Wcf;

namespace GarlaTro.Magneto.Ambassador.Wcf
{
	internal sealed class WcfAmbassadorHostWarmUpper : IDisposable
	{
		public WcfAmbassadorHostWarmUpper(Container<string> ambassadorId, IMagnetoAmbassadorIpcDescriptor ipcDescriptor, IMagnetoAmbassadorService magnetoAmbassadorService)
		{
			Guard.ArgumentIsNotNull(ambassadorId, "ambassadorId");
			Guard.ArgumentIsNotNull(ipcDescriptor, "ipcDescriptor");
			Guard.ArgumentIsNotNull(magnetoAmbassadorService, "magnetoAmbassadorService");

			var magnetoHostId = ambassadorId.GetValueOrDefault(String.Empty);

			if (!String.IsNullOrWhiteSpace(magnetoHostId))
			{
				_ambassadorServiceWcfHost = StartMagnetoAmbassadorServiceHost(magnetoHostId, ipcDescriptor, magnetoAmbassadorService);
			}
		}

		private ServiceHost StartMagnetoAmbassadorServiceHost(string magnetoHostId, IMagnetoAmbassadorIpcDescriptor ipcDescriptor, IMagnetoAmbassadorService magnetoAmbassadorService)
		{
			// Address and binding both come from the IPC descriptor, with the address derived from
			// the host id. Open runs inside the constructor, so a failure to open surfaces there.
			var host = new ServiceHost(magnetoAmbassadorService);
			var address = ipcDescriptor.GetMagnetoAmbassadorAddress(magnetoHostId);

			host.AddServiceEndpoint(typeof(IMagnetoAmbassadorService), ipcDescriptor.Binding, new Uri(address));

			host.Open();

			return host;
		}

		public void Dispose()
		{
			if (_ambassadorServiceWcfHost != null)
			{
				_ambassadorServiceWcfHost.Close();
			}
		}

		private readonly ServiceHost _ambassadorServiceWcfHost;
	}
}
