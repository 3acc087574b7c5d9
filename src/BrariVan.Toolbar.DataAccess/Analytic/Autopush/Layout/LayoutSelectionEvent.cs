/*
 * Builds layout selection events from three enums, sent as plain member names with no length cap.
 * The descriptor is tb_ls version 2.0. The second factory converts a LayoutSelection first and
 * then delegates to the first.
 */
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout
{
    public class LayoutSelectionEvent : BaseAutopushEvent
    {
        public static LayoutSelectionEvent Create(LayoutSelectionEventType layoutSelectionEventType, LayoutSelectionType layoutSelectionType, SelectionSourceType selectionSourceType)
        {
            return new LayoutSelectionEvent
            {
                Data =
                {
                    ["ls_ev_type"] = layoutSelectionEventType.ToString(),
                    ["ls_type"] = layoutSelectionType.ToString(),
                    ["sel_src"] = selectionSourceType.ToString()
                }
            };
        }

        /// <summary>
        /// Conversion goes through EventsHelper, so Saved becomes SavedLayout and any value other
        /// than Running or Saved becomes Unknown.
        /// </summary>
        public static LayoutSelectionEvent Create(LayoutSelectionEventType layoutSelectionEventType, LayoutSelection layoutSelection, SelectionSourceType selectionSourceType)
        {
            return Create(layoutSelectionEventType, layoutSelection.ConvertLayoutSelectionResultToType(), selectionSourceType);
        }

        public override AutopushEventDescriptor EventDescriptor { get; } = 
            new AutopushEventDescriptor("tb_ls", "2.0");
    }
}
