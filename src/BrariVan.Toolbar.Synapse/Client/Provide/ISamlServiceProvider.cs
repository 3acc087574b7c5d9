using System;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// Provider interface for SAML service
    /// </summary>
    public interface ISamlServiceProvider
    {
        /// <summary>
        /// Streams the SAML sessions
        /// </summary>
        /// <returns>An observable sequence of saml sessions</returns>
        IObservable<ISessionForSamlStreaming> GetSamlStreaming(bool cidp);
    }
}
