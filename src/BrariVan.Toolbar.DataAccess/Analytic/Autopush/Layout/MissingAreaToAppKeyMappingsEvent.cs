/*
 * Builds a marker event, tb_broken_layout version 1.0, that carries only the base type, version
 * and timestamp fields. The private constructor forces creation through Create.
 */
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout
{
    public class MissingAreaToAppKeyMappingsEvent : BaseAutopushEvent
    {
        public override AutopushEventDescriptor EventDescriptor { get; } =
            new AutopushEventDescriptor("tb_broken_layout", "1.0");

        private MissingAreaToAppKeyMappingsEvent()
        {
            
        }

        public static MissingAreaToAppKeyMappingsEvent Create()
        {
            return new MissingAreaToAppKeyMappingsEvent();
        }

    }
}
