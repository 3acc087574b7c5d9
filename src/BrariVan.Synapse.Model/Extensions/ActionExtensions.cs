/*
 * Reads an action's settings out of its attribute list by attribute interface: the streaming and
 * obsolete flags, the launch behaviour, the obsolete message and the timeout. Each query filters
 * Attributes with OfType, so attributes of other kinds are ignored.
 */
using System;
using System.Linq;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;

namespace BrariVan.Synapse.Model.Extensions
{
    public static class ActionExtensions
    {
        public static bool IsStreaming(this IAction action)
        {
            return action.Attributes.OfType<IStreamingActionAttribute>().Any();
        }

        public static bool IsObsolete(this IAction action)
        {
            return action.Attributes.OfType<IActionObsoleteAttribute>().Any();
        }

        public static LaunchBehaviour GetLaunchBehaviour(this IAction action)
        {
            // Null-propagation makes a null action or a null attribute list fall through to
            // default(LaunchBehaviour). When several launch behaviour attributes are present, the
            // first one wins.
            var result = action?.Attributes
                              ?.OfType<ILaunchBehaviourAttribute>()
                              .FirstOrDefault()
                              ?.LaunchBehaviour;
            return result.GetValueOrDefault();
        }

        public static bool TryGetObsoleteMessage(this IAction action, out string message)
        {
            // SingleOrDefault throws InvalidOperationException if the action carries more than one
            // obsolete attribute, whereas IsObsolete simply reports true in that case.
            var obsoleteAttribute = action.Attributes
                                          .OfType<IActionObsoleteAttribute>()
                                          .SingleOrDefault();

            if (obsoleteAttribute == null)
            {
                message = null;
                return false;
            }

            message = obsoleteAttribute.Message;
            return true;
        }

        public static int GetTimeout(this IAction action, int defaultTimeout)
        {
            // The same single-attribute rule applies: two timeout attributes throw. The stored
            // value is returned as milliseconds, unchanged.
            var timeout = action.Attributes.OfType<IActionTimeoutAttribute>().SingleOrDefault();
            if (timeout != null)
            {
                return timeout.TimeoutMs;
            }
            return defaultTimeout;
        }

        public static TimeSpan GetTimeout(this IAction action, TimeSpan defaultTimeout)
        {
            var timeout = action.Attributes.OfType<IActionTimeoutAttribute>().SingleOrDefault();
            if (timeout != null)
            {
                // For example, TimeoutMs 1500 gives a TimeSpan of 1.5 seconds. defaultTimeout is
                // used only when no timeout attribute exists.
                return TimeSpan.FromMilliseconds(timeout.TimeoutMs);
            }
            return defaultTimeout;
        }
    }
}
