/*
 * Declares opening a help article by its key, asynchronously.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IHelpServiceAdapter
{
    Task OpenArticle(string articleKey);
}
