/*
 * Holds the current broker id and the base, post and poll addresses of a Synapse service, with
 * reauthentication and broker-id renewal.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Synapse
{
    public interface IMultiMachineSynapseServiceContext
    {
        Guid CurrentBrokerId { get; }
        Uri BaseUri { get; }
        Uri PostUriRelative { get; }
        Uri PollUriRelative { get; }

        bool TryReauthenticate();
        Guid RenewBrokerId();
    }
}
