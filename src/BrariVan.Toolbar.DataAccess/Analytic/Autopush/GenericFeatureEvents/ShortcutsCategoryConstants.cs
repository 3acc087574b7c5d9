/*
 * Holds the object key and the action labels for analytics events that put an application into
 * shortcuts, either by adding it or by dropping it there.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents
{
    public static class ShortcutsCategoryConstants
    {
        // Object keys
        public const string ApplicationObjectKey = "Application";

        // Action keys
        public const string AddToShortcutsActionKey = "Add to Shortcuts";
        public const string DropToShortcutsActionKey = "Drop to Shortcuts";
    }
}
