/*
 * Contract for signing in: from a login workflow and auth settings, asynchronously produces the
 * resulting session.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.Authentication
{
	public interface IAuthenticationService
	{
		Task<ISession> Authenticate(ILoginWorkflow loginWorkflow, AuthSettings authSettings);
	}
}
