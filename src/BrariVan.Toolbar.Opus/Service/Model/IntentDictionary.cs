/*
 * A string-keyed dictionary whose values are read-only lists of strings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BrariVan.Toolbar.Opus.Service.Contracts;

namespace BrariVan.Toolbar.Opus.Service.Model
{
    internal sealed class IntentDictionary: Dictionary<string, ReadOnlyCollection<string>>, IIntentDictionary
    {
        /// <summary>
        /// Uses the indexer rather than Dictionary.Add, so adding an existing key replaces its
        /// values instead of throwing; the values are copied into a new list first.
        /// </summary>
        public void Add(string key, params string[] values)
        {
            this[key] = new List<string>(values).AsReadOnly();
        }
    }
}
