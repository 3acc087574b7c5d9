/*
 * Builds an event recording the chosen proxy and the reason it was selected. It caps the reason
 * name at 100 characters and the proxy text at 2048 with Substring.
 */
using System;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.ProxyResolving
{
    public class ProxyResolvingReasonEvent : BaseAutopushEvent
    {
        public static ProxyResolvingReasonEvent Create(ProxySelectionReason proxySelectionReason, string proxyUrl)
        {
            var @event = new ProxyResolvingReasonEvent();
            var reasonMaxLength = Math.Min(proxySelectionReason.ToString().Length, 100);
            // Both lengths are clamped with Math.Min, so a 3000-character URL keeps 2048 and a
            // 30-character one keeps all 30. ProxyUrl must not be null.
            var proxyMaxLength = Math.Min(proxyUrl.Length, 2048);

            @event.Data["reason"] = proxySelectionReason.ToString().Substring(0, reasonMaxLength);
            @event.Data["proxy"] = proxyUrl.Substring(0, proxyMaxLength);
            return @event;
        }

        public override AutopushEventDescriptor EventDescriptor { get; } =
            new AutopushEventDescriptor("tb_prx_r", "1.0");
    }
}
