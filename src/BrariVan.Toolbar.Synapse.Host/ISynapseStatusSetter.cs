/*
 * Sets the availability flag.
 */
namespace BrariVan.Toolbar.Synapse.Host
{
    interface ISynapseStatusSetter
    {
        void SetAvailable(bool available);
    }
}
