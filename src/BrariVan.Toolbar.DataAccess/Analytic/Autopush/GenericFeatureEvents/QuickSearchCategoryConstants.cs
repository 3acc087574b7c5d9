/*
 * Holds the object key and found/not-found values for analytics events about finding applications;
 * the strings are the same as in AppsCategoryConstants.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents
{
    public static class QuickSearchCategoryConstants
    {
        // Object keys
        public const string ApplicationObjectKey = "Application";

        // Common attribute keys
        public const string AppFound = "App Found";
        public const string AppNotFound = "App not Found";
    }
}
