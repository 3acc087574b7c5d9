using System.Collections.Generic;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// Allows facilitating a bridge between remote actions and Autopush.
    /// </summary>
    public interface IAutopushServiceProvider
    {
        /// <summary>
        /// Registers the provided action invocation in Autopush.
        /// </summary>
        /// <param name="eventData">A dictionary with event data.</param>
        void BookSynapseActionInvoked(IDictionary<string, string> eventData);
    }
}
