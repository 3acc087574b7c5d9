/*
 * Describes the named-pipe WCF endpoint. The binding takes its send timeout from the constructor,
 * while the open, close and receive timeouts are fixed. The address adds a per-user path segment
 * when a user id is given.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	public class MagnetoAutomationIpcDescriptor : IMagnetoAutomationIpcDescriptor
	{
		private static readonly TimeSpan OpenTimeout = TimeSpan.FromSeconds(30);
		private static readonly TimeSpan CloseTimeout = TimeSpan.FromMinutes(1);
		private readonly TimeSpan _sendTimeout;

		public MagnetoAutomationIpcDescriptor(TimeSpan sendTimeout) { _sendTimeout = sendTimeout; }

		/// <summary>
		/// Each read builds a new binding instance.
		/// </summary>
		public Binding Binding => CreateNetNamedPipeBinding();

		/// <summary>
		/// The interface declares userId with a default of null, so callers going through the
		/// interface can omit it, but direct calls on this class must pass it.
		/// </summary>
		public string GetAutomationServiceAddress(string userId)
		{
			// A null, empty or whitespace-only user id gives the shared address with no user
			// segment; a user id such as "u1" is placed between the automation segment and the
			// service name.
			if (!string.IsNullOrWhiteSpace(userId))
			{
				return $"net.pipe://magneto/automation/{userId}/{nameof(IMagnetoAutomationService)}";
			}
			return $"net.pipe://magneto/automation/{nameof(IMagnetoAutomationService)}";
		}

		private NetNamedPipeBinding CreateNetNamedPipeBinding()
		{
			return new NetNamedPipeBinding
			{
				Security =
				{
					Mode = NetNamedPipeSecurityMode.None
				},
				OpenTimeout = OpenTimeout,
				CloseTimeout = CloseTimeout,
				SendTimeout = _sendTimeout,
				ReceiveTimeout = TimeSpan.FromMinutes(5),
				MaxReceivedMessageSize = int.MaxValue
			};
		}
	}
}
