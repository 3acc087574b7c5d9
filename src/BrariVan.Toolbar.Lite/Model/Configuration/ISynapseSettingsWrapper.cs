/*
 * Takes a Synapse settings object through a single setter method.
 */
using BrariVan.Toolbar.Foundation.Model.Synapse;

namespace BrariVan.Toolbar.Lite.Model.Configuration
{
    interface ISynapseSettingsWrapper
    {
        void SetSettings(ISynapseSettings settings);
    }
}
