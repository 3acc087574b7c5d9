/*
 * Declares async creation of an ISynapseBridge1Client.
 */
using BrariVan.Toolbar.Plexus;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge
{
    internal interface ISynapseBridge1ClientFactory
    {
        Task<ISynapseBridge1Client> CreateAsync();
    }
}
