/*
 * Builds an event describing one layout window: its key, area count, the app keys it holds and its
 * window type. The descriptor, tb_lw version 1.0, is a static shared by all instances.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout.LayoutWindows
{
    public class LayoutWindowEvent : BaseAutopushEvent
    {
        /// <summary>
        /// This key is public so other code can reuse it; MagnetoWindowActionEvent writes the same
        /// w_key text as a literal.
        /// </summary>
        public const string WindowKeyFieldName = "w_key";


        public static LayoutWindowEvent Create(string windowKey, int areasCount, IEnumerable<string> appKeys, LayoutWindowType layoutWindowType)
        {
            // App keys are comma-joined before Trim(1000, true): ["a", "b"] gives "a,b", and an
            // empty sequence gives an empty string. A null sequence makes string.Join throw.
            return new LayoutWindowEvent
            {
                Data =
                {
                    [WindowKeyFieldName] = windowKey,
                    ["w_area_count"] = areasCount,
                    ["w_apps"] = string.Join(",", appKeys).Trim(1000, true),
                    ["w_type"] = layoutWindowType.ToString()
                }
            };
        }

        public override AutopushEventDescriptor EventDescriptor { get; } = LayoutWindowEventDescriptor;

        private static readonly AutopushEventDescriptor LayoutWindowEventDescriptor =
            new AutopushEventDescriptor("tb_lw", "1.0");
    }
}
