/*
 * Builds an event for an action on a Magneto window by direct indexer writes. It stores the window
 * key under w_key, the action name through Trim(100, true), and the area id. The descriptor is
 * tb_m_w_a version 1.0.
 */
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout.LayoutWindows
{
    public class MagnetoWindowActionEvent : BaseAutopushEvent
    {
        public static MagnetoWindowActionEvent Create(string uiKey, WindowActionType windowActionType, string areaId = null)
        {
            var @event = new MagnetoWindowActionEvent();
            @event.Data["w_key"] = uiKey;
            @event.Data["w_action"] = windowActionType.ToString().Trim(100, true);
            // AreaId defaults to null but the key is still written, so w_areaId is present in Data
            // even when its value is null.
            @event.Data["w_areaId"] = areaId;
            return @event;
        }

        public override AutopushEventDescriptor EventDescriptor { get; } = 
            new AutopushEventDescriptor("tb_m_w_a", "1.0");
    }
}
