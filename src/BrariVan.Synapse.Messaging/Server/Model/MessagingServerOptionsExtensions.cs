/*
 * Chooses an action's timeout: the action's IActionTimeoutAttribute value when present, otherwise
 * the server-wide DefaultActionTimeoutMs.
 */
using BrariVan.Synapse.Messaging.Server;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal static class MessagingServerOptionsExtensions
    {
        public static int GetActionTimeoutMs(this IMessagingServerSettings settings, IAction action)
        {
            IActionTimeoutAttribute timeout = AttributeHelper.ReadActionAttribute<IActionTimeoutAttribute>(action);
            // For example, an attribute with TimeoutMs 5000 yields 5000 whatever the settings
            // default is.
            if (timeout != null)
            {
                return timeout.TimeoutMs;
            }

            return settings.DefaultActionTimeoutMs;
        }
    }
}
