namespace BrariVan.Synapse.Environment.Environment
{
	/// <summary>
	/// An event an environment publishes to its observers.
	/// </summary>
	public interface IEnvironmentEvent
	{
	}
}
