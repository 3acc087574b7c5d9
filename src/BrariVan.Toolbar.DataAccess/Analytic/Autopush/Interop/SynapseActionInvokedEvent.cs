/*
 * Builds a Synapse interop event by copying fourteen required entries from a string dictionary
 * into Data. Input keys not listed are ignored, and every value stays a string, including count
 * and duration.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Interop
{
    public class SynapseActionInvokedEvent : BaseAutopushEvent
    {
        private static readonly AutopushEventDescriptor SynapseActionEventDescriptor =
            new AutopushEventDescriptor("interop_s_a_inv", "1.0");


        public static SynapseActionInvokedEvent Create(IDictionary<string,string> data)
        {
            // Each lookup uses the indexer, so a missing input key makes creation fail with
            // KeyNotFoundException. Four keys are renamed on the way: action_version to
            // action_ver, int_src_version to int_src_ver, int_trg_version to int_trg_ver, and
            // duration to avg_duration.
            return new SynapseActionInvokedEvent
                   {
                       Data =
                       {
                           ["action"] = data["action"],
                           ["action_type"] = data["action_type"],
                           ["action_ver"] = data["action_version"],
                           ["int_src"] = data["int_src"],
                           ["int_src_ver"] = data["int_src_version"],
                           ["int_src_id"] = data["int_src_id"],
                           ["int_src_app_key"] = data["int_src_app_key"],
                           ["int_trg"] = data["int_trg"],
                           ["int_trg_ver"] = data["int_trg_version"],
                           ["int_trg_id"] = data["int_trg_id"],
                           ["int_trg_app_key"] = data["int_trg_app_key"],
                           ["res"] = data["res"],
                           ["count"] = data["count"],
                           ["avg_duration"] = data["duration"]
                       }
                   };
        }

        public override AutopushEventDescriptor EventDescriptor { get; } = SynapseActionEventDescriptor;
    }
}
