/*
 * Declares a single async BringToFront call.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IPandoraServiceAdapter
{
    Task BringToFront();
}
