namespace BrariVan.Synapse.Environment.Environment
{
	/// <summary>
	/// An event of the environment that the broker runs in, published to the environment's subscribers.
	/// </summary>
	public interface IEnvironmentEvent
	{
	}
}
