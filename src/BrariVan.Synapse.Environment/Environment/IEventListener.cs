using BrariVan.Synapse.Environment.Environment.Events;

namespace BrariVan.Synapse.Environment.Environment
{
	/// <summary>
	/// A general environment execution and connection interface.
	/// </summary>
	public interface IEventListener
	{
		/// <summary>
		/// An application has connected to the environment, instantiating the
		/// Autobahn Windows DLL.
		/// </summary>
		void AppConnected(AppConnectedEventArgs args);

		/// <summary>
		/// An application has disconnected form the environment, destroying the
		/// Autobahn Windows DLL.
		/// </summary>
		void AppDisconnected(AppDisconnectedEventArgs args);

		/// <summary>
		/// A request has been started within the environment.
		/// </summary>
		/// <remarks>
		/// Note that this might also be invoked due to Controller internal requests.
		/// </remarks>
		void RequestStarted(RequestStartedEventArgs args);

		/// <summary>
		/// A request has been completed or terminated within the environment.
		/// </summary>
		/// <remarks>
		/// Note that this might also be invoked due to Controller internal requests.
		/// </remarks>
		void RequestEnded(RequestEndedEventArgs args);
	}
}
