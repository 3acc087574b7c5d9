using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace GarlaTro.Magneto.Ambassador.Contracts.Wcf
{
	/// <summary>
	///     The main concrete implementation of the <see cref="IMagnetoAmbassadorIpcDescriptor"/> interface, 
	///     use this implementation to communicate with the <see cref="IMagnetoAmbassadorService"/> of 
	///     Magneto Ambassador as a client.
	/// </summary>
	public class MagnetoAmbassadorIpcDescriptor : IMagnetoAmbassadorIpcDescriptor
	{
		// Common timespan values used for open/close/send/receive timeouts of the client.
		private static readonly TimeSpan OpenTimeout = TimeSpan.FromSeconds(30);
		/// <summary>
		/// Close is short compared with the 30 second open, so tearing down a channel to a host
		/// that is not responding fails quickly.
		/// </summary>
		private static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(1);
		/// <summary>
		/// Five minutes for send and receive leaves room for long calls such as launching an entry
		/// point.
		/// </summary>
		private static readonly TimeSpan ReceiveTimeout = TimeSpan.FromMinutes(5);
		private static readonly TimeSpan SendTimeout = TimeSpan.FromMinutes(5);

		// This is a string format, with {0} being substituted for unique Bundle Instance ID of Magneto.
		// This instance is instantiated and communicated in Magneto.Ambassador-Host process.
		private const string MagnetoAmbassadorAddressFormat = @"net.pipe://magneto/WADK_MagnetoAmbassador/{0}";

		/// <summary>
		///     A staging of all properties, to be used by the client to communicate over WCF <see cref="IMagnetoAmbassadorService"/>
		/// </summary>
		public Binding Binding { get { return CreateNetNamedPipeBinding(); } }

		/// <summary>
		///     This is the main binding used used for IPC in MissionControl.
		/// </summary>
		private NetNamedPipeBinding CreateNetNamedPipeBinding()
		{
			// No transport security; the pipe is reachable only on the local machine.
			var namedPipeBinding = new NetNamedPipeBinding
			{
				Security = { Mode = NetNamedPipeSecurityMode.None },
				OpenTimeout = OpenTimeout,
				CloseTimeout = CloseTimeout,
				SendTimeout = SendTimeout,
				ReceiveTimeout = ReceiveTimeout,
				MaxReceivedMessageSize = int.MaxValue,
			};

			return namedPipeBinding;
		}

		/// <summary>
		///     The address to establish a connecting to Magneto Ambassador <see cref="IMagnetoAmbassadorService"/>
		/// </summary>
		public string GetMagnetoAmbassadorAddress(string bundleInstanceId)
		{
			return string.Format(MagnetoAmbassadorAddressFormat, bundleInstanceId);
		}
	}
}
