/*
 * Maps a LayoutSelection to the event's LayoutSelectionType. Running gives RunningLayout, Saved
 * gives SavedLayout, and every other value, including undefined casts, gives Unknown, so None and
 * Cancelled are never produced.
 */
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush
{
    public static class EventsHelper
    {
        public static LayoutSelectionType ConvertLayoutSelectionResultToType(this LayoutSelection layoutSelection)
        {
            switch (layoutSelection)
            {
                case LayoutSelection.Running:
                    return LayoutSelectionType.RunningLayout;

                case LayoutSelection.Saved:
                    return LayoutSelectionType.SavedLayout;

                default:
                    return LayoutSelectionType.Unknown;

            }
        }
    }
}
