/*
 * Builds an interop event for an action between a source and a target, writing fourteen keys. They
 * cover the action; the source and target names, transports, instance ids and app keys; the target
 * service and its alias; the result; and a call count with an average duration.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Interop
{
    public class PlexusActionInvokedEvent : BaseAutopushEvent
    {
        /// <summary>
        /// One static descriptor, interop_p_a_inv version 2.0, is shared by every instance and is
        /// initialized before the base constructor reads it.
        /// </summary>
        private static readonly AutopushEventDescriptor PlexusActionInvokedEventDescriptor =
            new AutopushEventDescriptor("interop_p_a_inv", "2.0");

        public static PlexusActionInvokedEvent Create(string action, string source, string sourceTransportType, string sourceInstanceId, string sourceAppKey, string target, string targetTransportType,
                                                      string targetInstanceId, string targetAppKey, string targetService, string targetServiceAlias, string result, int count, int averageDuration)
        {
            // Count and averageDuration are stored as int, unlike the Synapse event, where the
            // same keys hold strings.
            return new PlexusActionInvokedEvent
                   {
                       Data =
                       {
                           ["action"] = action,
                           ["int_src"] = source,
                           ["int_src_transport"] = sourceTransportType,
                           ["int_src_id"] = sourceInstanceId,
                           ["int_src_app_key"] = sourceAppKey,
                           ["int_trg"] = target,
                           ["int_trg_transport"] = targetTransportType,
                           ["int_trg_id"] = targetInstanceId,
                           ["int_trg_app_key"] = targetAppKey,
                           ["int_trg_svc"] = targetService,
                           ["int_trg_svc_alias"] = targetServiceAlias,
                           ["res"] = result,
                           ["count"] = count,
                           ["avg_duration"] = averageDuration
                       }
                   };
        }
        public override AutopushEventDescriptor EventDescriptor { get; } = PlexusActionInvokedEventDescriptor;
    }
}
