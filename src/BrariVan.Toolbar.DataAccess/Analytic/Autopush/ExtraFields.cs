/*
 * Flag set of optional event fields, with LocationKey at bit value 1.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush
{
    [Flags]
    public enum ExtraFields
    {
        LocationKey = 1,
    }
}
