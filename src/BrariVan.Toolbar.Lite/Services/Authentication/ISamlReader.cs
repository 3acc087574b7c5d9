/*
 * Exposes the current SamlCollection and an asynchronous read that returns a new one.
 */
using BrariVan.Toolbar.Foundation.Model.Lite;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.Services.Authentication
{
    public interface ISamlReader
    {
        SamlCollection Current { get; }
        Task<SamlCollection> ReadNew();
    }
}
