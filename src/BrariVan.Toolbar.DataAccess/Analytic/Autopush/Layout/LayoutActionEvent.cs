/*
 * Builds a layout action event from three enums. Each is sent as its member name, for example
 * AcceptAndOpen, after passing through Trim(50, true). The descriptor is tb_la version 1.0.
 */
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout
{
    public class LayoutActionEvent : BaseAutopushEvent
    {
        public static LayoutActionEvent Create(LayoutAction layoutAction, LayoutActionSource layoutActionSource, LayoutSelectionType layoutSelectionType)
        {
            return new LayoutActionEvent
            {
                Data =
                {
                    ["la"] = layoutAction.ToString().Trim(50, true),
                    ["la_src"] = layoutActionSource.ToString().Trim(50, true),
                    ["lt"] = layoutSelectionType.ToString().Trim(50, true)
                }
            };
        }

        public override AutopushEventDescriptor EventDescriptor { get; } =
            new AutopushEventDescriptor("tb_la", "1.0");
    }
}
