/*
 * Builds a fallback-switch event from a response code and description. The description is cut to
 * its first 500 characters, so a 620-character text keeps 500. It must not be null, because its
 * Length is read.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.FallbackSwitch
{
    public class FallbackSwitchEvent : BaseAutopushEvent
    {
        public static FallbackSwitchEvent Create(int responseCode, string responseDescription)
        {
            return new FallbackSwitchEvent
                   {
                       Data =
                       {
                           ["resp_code"] = responseCode,
                           ["resp_desc"] = responseDescription.Substring(0, Math.Min(responseDescription.Length,500))
                           
                       }
                   };
        }

        public override AutopushEventDescriptor EventDescriptor { get; } =
            new AutopushEventDescriptor("tb_fba_s", "2.0");
    }
}
