using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Environment.Environment
{
	/// <summary>
	/// The transport interface for multi-machine environments, used by the
	/// Autobahn Controller to communicate inter-machine messages.
	/// </summary>
	public interface IMultiMachineTransport
	{
		/// <summary>
		/// Provides the ability to subscribe to notifications received from registered multi-machine brokers.
		/// </summary>
		IObservable<byte[]> IncomingMessages { get; }

		/// <summary>
		/// Attempts to send a <paramref name="data"/> as a message to a target controller.
		/// </summary>
		/// <returns>True if transmission to the target controller succeed. Note that this does not mean the message has been delivered.</returns>
		Task<bool> TrySendToServer(string currentBrokerId, string targetBrokerId, byte[] data);
	}
}
