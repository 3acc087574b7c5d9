/*
 * Exposes the broker's BrokerFeatures and a ForceTls12 check.
 */
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IPlexusBrokerFeaturesProvider
{
    BrokerFeatures Features { get; }
    bool ForceTls12 ();
}
