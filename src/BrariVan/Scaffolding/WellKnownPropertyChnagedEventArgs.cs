/*
 * Shared PropertyChanged arguments for the Count and Item[] names that are raised on collection
 * changes, so a new argument object is not allocated for each change.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Scaffolding
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal static class WellKnownPropertyChnagedEventArgs
    {
        public static readonly PropertyChangedEventArgs CountPropertyChangedEventArgs = new PropertyChangedEventArgs("Count");
        public static readonly PropertyChangedEventArgs IndexerPropertyChangedEventArgs = new PropertyChangedEventArgs("Item[]");
    }
}
