namespace BrariVan.Synapse.Environment.Application
{
	/// <summary>
	/// Describes the different operation types that can be performed by an Application.
	/// </summary>
	public enum RequestType
	{
		/// <summary>
		/// A function within an application has been invoked which might
		/// return a result.
		/// </summary>
		ActionInvoked,

		/// <summary>
		/// A data stream has started between two applications.
		/// </summary>
		StreamingStarted,

		/// <summary>
		/// A data stream has completed between two applications.
		/// </summary>
		StreamingCompleted
	}
}
