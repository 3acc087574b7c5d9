/*
 * Reports whether the server is available.
 */
namespace BrariVan.Toolbar.Synapse.Host
{
    interface ISynapseServerStatus
    {
        bool Available { get; }
    }
}
