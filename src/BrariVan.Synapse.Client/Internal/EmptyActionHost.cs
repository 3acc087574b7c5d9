/*
 * Shared placeholder action host used when ClientOptions receives none.
 */
namespace BrariVan.Synapse.Client.Internal
{
	internal sealed class EmptyActionHost
	{
		public static readonly EmptyActionHost Instance = new EmptyActionHost();

		private EmptyActionHost()
		{
		}
	}
}
