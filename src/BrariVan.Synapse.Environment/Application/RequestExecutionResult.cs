namespace BrariVan.Synapse.Environment.Application
{
	/// <summary>
	/// The result of a general request, which is either an action invokation
	/// or a data stream request.
	/// </summary>
	public enum RequestExecutionResult
	{
		/// <summary>
		/// The request has succesfully retrieved the required information.
		/// </summary>
		Success,

		/// <summary>
		/// The request failed to retrieve the required information.
		/// </summary>
		Fail,

		/// <summary>
		/// The request could not be started, completed, or failed.
		/// </summary>
		Unknown
	}
}
