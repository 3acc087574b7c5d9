namespace BrariVan.Synapse.Environment.Application
{
	/// <summary>
	/// Chosen per launch in LaunchApplicationRequest, with NewOrExistingInstance as the default.
	/// </summary>
	public enum ApplicationStartMode
	{
		/// <summary>
		/// If an instance of the application already exists, returns that instance,
		/// otherwise creates a new instance.
		/// </summary>
		NewOrExistingInstance,

		/// <summary>
		/// Uniquely launches a new instance of the application identified.
		/// </summary>
		NewInstance
	}
}
