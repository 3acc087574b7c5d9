/*
 * Lists the lifecycle states of communication objects; Created comes first, so it is the default
 * value 0.
 */
namespace BrariVan.Synapse.Transport
{
	public enum CommunicationState
	{
		Created,
		Opening,
		Opened,
		Closing,
		Closed,
		Faulted
	}
}
