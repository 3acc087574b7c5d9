/*
 * Exposes a user email address as a read-only string property.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	public interface IUserEmailProvider
	{
		string UserEmail { get; }
	}
}
