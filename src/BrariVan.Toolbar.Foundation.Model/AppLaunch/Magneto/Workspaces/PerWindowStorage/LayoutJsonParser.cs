/*
 * Turns one stored layout JSON object into a LayoutDto. ParseLayout reads the display name and the
 * opened and updated timestamps from Layout.Saved, the id list from Layout.Saved.WindowIds and
 * each entry under Windows as a StorableWindow. It then combines them with the caller-supplied id
 * and current flag. Each reader uses null-conditional access, so a missing section yields null, an
 * empty sequence or a default DateTime instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    public static class LayoutJsonParser
    {
        public static LayoutDto ParseLayout(UiKey layoutId, JToken layoutValue, bool isCurrent = false)
        {
            var layoutName = GetLayoutName(layoutValue);
            var windows = GetSavedViews(layoutValue);
            var allWindowKeys = GetWindowIds(layoutValue);
            var layoutOpenedOn = GetLayoutOpenedOn(layoutValue);
            var layoutUpdatedOn = GetLayoutUpdatedOn(layoutValue);

            return new LayoutDto(layoutId, layoutName, windows, allWindowKeys)
            {
                UpdatedOn = layoutUpdatedOn,
                OpenedOn = layoutOpenedOn,
                IsCurrent = isCurrent
            };
        }

        private static System.DateTime GetLayoutOpenedOn(JToken layoutValue)
        {
            // If Layout or Saved is absent, the chain yields null and the ?? turns it into
            // default(DateTime); UpdatedOn below behaves the same way.
            return layoutValue?["Layout"]?["Saved"]?.Value<System.DateTime>("OpenedOn") ?? new System.DateTime();
        }

        private static System.DateTime GetLayoutUpdatedOn(JToken layoutValue)
        {
            return layoutValue?["Layout"]?["Saved"]?.Value<System.DateTime>("UpdatedOn") ?? new System.DateTime();
        }

        private static string GetLayoutName(JToken layoutValue)
        {
            // There is no fallback here, so a missing name reaches LayoutDto as null.
            return layoutValue?["Layout"]?["Saved"]?.Value<string>("Name");
        }

        private static IEnumerable<StorableWindow> GetSavedViews(JToken layoutValue)
        {
            // Each property of Windows is one window keyed by its property name. For example,
            // {"w1": {...}, "w2": null} yields one StorableWindow with WindowId w1, because w2
            // deserializes to null and is filtered out. The sequence is lazy, so it deserializes
            // again on each enumeration.
            return layoutValue?["Windows"]
                       ?.Children<JProperty>().Select(property =>
                       {
                           var storableWindow = property?.Value?.ToObject<StorableWindow>();
                           if (storableWindow != null)
                           {
                               storableWindow.WindowId = UiKey.Create(property.Name);
                               return storableWindow;
                           }

                           return null;
                       }).Where(w => w != null)
                   ?? Enumerable.Empty<StorableWindow>();
        }

        private static IEnumerable<UiKey> GetWindowIds(JToken layoutValue)
        {
            var windowIdsJson = layoutValue?.SelectToken("Layout.Saved.WindowIds");

            if (windowIdsJson != null)
            {
                // The text of each array element becomes a UiKey, and this sequence is also lazy.
                return windowIdsJson.Children().Select(key => UiKey.Create(key.ToString()));
            }

            return Enumerable.Empty<UiKey>();
        }
    }
}
