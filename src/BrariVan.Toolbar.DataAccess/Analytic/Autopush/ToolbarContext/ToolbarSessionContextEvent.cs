/*
 * Builds a session context event. It stores the main UI type under sc_tb_mui and the location name
 * under the shared loc_key field from AutopushEventFields. The descriptor is tb_s_c version 1.0.
 */
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.ToolbarContext
{
    public class ToolbarSessionContextEvent : BaseAutopushEvent
    {
        public static ToolbarSessionContextEvent Create(string mainUiType, string locationName)
        {
            return new ToolbarSessionContextEvent
            {
                Data =
                {
                    ["sc_tb_mui"] = mainUiType,
                    [AutopushEventFields.LocationKey] = locationName
                }
            };
        }

        public override AutopushEventDescriptor EventDescriptor { get; } =
            new AutopushEventDescriptor("tb_s_c", "1.0");
    }
}
