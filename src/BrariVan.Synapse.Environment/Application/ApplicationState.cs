/*
 * States that GetApplicationState reports for a running application reference.
 */
namespace BrariVan.Synapse.Environment.Application
{
	public enum ApplicationState
	{
		Running,
		Stopped,
		Unreachable
	}
}
