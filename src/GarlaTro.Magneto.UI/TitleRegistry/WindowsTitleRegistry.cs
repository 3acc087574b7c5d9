/*
 * Keeps a running and a saved title for each window, keyed by UiKey, plus a shared dictionary of
 * the titles in use keyed by lower-cased text, which the base TitleRegistry draws on for validity
 * and unique names. Until EnableRegistry is called, the title methods accept any input unchanged;
 * the public constructor leaves the registry disabled, while CreateInstance enables it. A single
 * lock serializes all reads and writes of both dictionaries, and the NoLock helpers assume the
 * caller already holds it.
 */
using System;
using System.Collections.Generic;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.UI.Windows;

namespace GarlaTro.Magneto.UI.TitleRegistry
{
    internal class WindowsTitleRegistry : TitleRegistry, IWindowsTitleRegistry
    {
        private static readonly ILog Logger = LogManager.GetLogger<WindowsTitleRegistry>();
        private readonly object _titlesAccess = new object();
        /// <summary>
        /// Read without the lock by the title methods; while it is false they return the input name
        /// or true.
        /// </summary>
        private bool _titleRegistryEnabled;

        public WindowsTitleRegistry() : this(new Dictionary<UiKey, WindowTitles>(), new Dictionary<string, ParsedTitle>()) { }

        private WindowsTitleRegistry(Dictionary<UiKey, WindowTitles> windowTitles, Dictionary<string, ParsedTitle> titlesWithNumbers)
            : base(titlesWithNumbers)
        {
            WindowTitles = windowTitles;
        }

        internal Dictionary<UiKey, WindowTitles> WindowTitles { get; private set; }

        /// <summary>
        /// Shares the given dictionaries by reference and returns an enabled registry, unlike the
        /// public constructor.
        /// </summary>
        internal static WindowsTitleRegistry CreateInstance(Dictionary<UiKey, WindowTitles> windowTitles, Dictionary<string, ParsedTitle> titlesWithNumbers)
        {
            var windowsTitleRegistry = new WindowsTitleRegistry(windowTitles, titlesWithNumbers);
            windowsTitleRegistry.EnableRegistry();
            return windowsTitleRegistry;
        }

        public void EnableRegistry()
        {
            _titleRegistryEnabled = true;
        }

        public void Clear()
        {
            lock (_titlesAccess)
            {
                WindowTitles.Clear();
                // Clears both dictionaries without checking the enabled flag.
                TitlesWithNumbers.Clear();
            }
        }

        public string CoerceAndSetSaved(UiKey id, string name)
        {
            if (!_titleRegistryEnabled)
                return name;

            string uniqueName;

            lock (_titlesAccess)
            {
                // Saved bias: the window's current saved title is handed to the base uniqueness
                // logic as its existing title.
                uniqueName = GetUniqueNameNoLock(id, name, UniqueNameBias.Saved);
                // This comparison only chooses the log message; the coerced name is stored either
                // way.
                if (uniqueName != name)
                {
                    Logger.InfoFormat("Set coerced saved title '{0}' (original: {1}) for window '{2}' in TitleRegistry", uniqueName, name, id);
                }
                else
                {
                    Logger.InfoFormat("Set running saved '{0}' for window '{1}' in TitleRegistry", name, id);
                }
                // SetTitleNoLock trims the name, so the stored title can differ from the returned
                // one by surrounding whitespace.
                SetTitleNoLock(id, uniqueName, true);
            }

            return uniqueName;
        }

        public string CoerceAndSetRunning(UiKey id, string name)
        {
            if (!_titleRegistryEnabled)
                return name;

            string uniqueName;

            lock (_titlesAccess)
            {
                uniqueName = GetUniqueNameNoLock(id, name, UniqueNameBias.Running);
                if (uniqueName != name)
                {
                    Logger.InfoFormat("Set coerced running title '{0}' (original: {1}) for window '{2}' in TitleRegistry", uniqueName, name, id);
                }
                else
                {
                    Logger.InfoFormat("Set running title '{0}' for window '{1}' in TitleRegistry", name, id);
                }
                SetTitleNoLock(id, uniqueName, false);
            }

            return uniqueName;
        }

        public bool IsValid(UiKey id, string name)
        {
            // A disabled registry treats every name as valid.
            if (!_titleRegistryEnabled)
                return true;

            lock (_titlesAccess)
            {
                return IsValidNoLock(id, name);
            }
        }

        public string GetUniqueName(UiKey id, string name)
        {
            if (!_titleRegistryEnabled)
                return name;

            lock (_titlesAccess)
            {
                // Computes a unique name without storing anything, using the running title as the
                // existing one.
                return GetUniqueNameNoLock(id, name, UniqueNameBias.Running);
            }
        }

        public bool TrySetRunning(UiKey id, string name)
        {
            if (!_titleRegistryEnabled)
                return true;

            lock (_titlesAccess)
            {
                // Unlike the Coerce methods, an invalid name is rejected rather than altered.
                if (!IsValidNoLock(id, name))
                {
                    Logger.InfoFormat("Cannot set new running title '{0}' for window '{1}' in TitleRegistry because it's invalid", name, id);
                    return false;
                }

                Logger.InfoFormat("Set running title '{0}' for window '{1}' in TitleRegistry", name, id);
                SetTitleNoLock(id, name, false);
            }

            return true;
        }

        public bool TrySetSaved(UiKey id, string name)
        {
            if (!_titleRegistryEnabled)
                return true;

            lock (_titlesAccess)
            {
                if (!IsValidNoLock(id, name))
                {
                    Logger.InfoFormat("Cannot set new saved title '{0}' for window '{1}' in TitleRegistry because it's invalid", name, id);
                    return false;
                }

                Logger.InfoFormat("Set saved title '{0}' for window '{1}' in TitleRegistry", name, id);
                SetTitleNoLock(id, name, true);
            }

            return true;
        }

        public void DeleteRunning(UiKey id)
        {
            if (!_titleRegistryEnabled)
                return;

            // This message is logged even for an unknown window, and Delete then logs a second
            // message.
            Logger.InfoFormat("Removing running title from TitleRegistry for window '{0}'", id);
            Delete(id, false);
        }

        public void DeleteSaved(UiKey id)
        {
            if (!_titleRegistryEnabled)
                return;

            Logger.InfoFormat("Removing saved title from TitleRegistry for window '{0}'", id);
            Delete(id, true);
        }

        private void Delete(UiKey id, bool saved)
        {
            lock (_titlesAccess)
            {
                WindowTitles titles;
                if (WindowTitles.TryGetValue(id, out titles))
                {
                    var replacedValue = GetReplacingValue(titles, saved);
                    // When the slot is already empty there is nothing to remove, and the window
                    // entry is kept.
                    if (replacedValue == null)
                        return;
                    // The text stays registered if the other slot holds the same title, ignoring
                    // case.
                    if (!string.Equals(titles.Running, titles.Saved, StringComparison.InvariantCultureIgnoreCase))
                        TitlesWithNumbers.Remove(replacedValue.ToLower());
                    SetNewValue(titles, null, saved);
                    // A window with both slots empty is dropped entirely.
                    if (titles.Saved == null && titles.Running == null)
                        WindowTitles.Remove(id);
                }
                else
                {
                    Logger.InfoFormat("Trying to delete from TitleRegistry unknown window '{0}'", id);
                }
            }
        }

        public void Save(UiKey id)
        {
            if (!_titleRegistryEnabled)
                return;

            lock (_titlesAccess)
            {
                WindowTitles titles;
                if (!WindowTitles.TryGetValue(id, out titles))
                {
                    Logger.WarnFormat("Trying to save in TitleRegistry unknown window '{0}'", id);
                    return;
                }
                if (titles.Running == null)
                {
                    Logger.WarnFormat("Trying to save empty running window '{0}'", id);
                    return;
                }
                // The old saved text is released unless it equals the running title, which stays
                // registered.
                if (titles.Saved != null && !string.Equals(titles.Saved, titles.Running, StringComparison.InvariantCultureIgnoreCase))
                    TitlesWithNumbers.Remove(titles.Saved.ToLower());
                // The running title stays set, so both slots now share one registered entry.
                titles.Saved = titles.Running;
            }
        }

        private void SetTitleNoLock(UiKey id, string name, bool setSaved)
        {
            // Trimming comes before both the comparison and the registration, so " A " and "A"
            // share one entry.
            name = name.Trim();
            WindowTitles titles;
            if (WindowTitles.TryGetValue(id, out titles))
            {
                var replacedValue = GetReplacingValue(titles, setSaved);
                // Example: Running "Report" and Saved "Draft"; setting running to "Summary"
                // removes "report" and registers "summary". If both slots held "Report", "report"
                // would stay because the saved slot still uses it.
                if (replacedValue != null &&
                    !string.Equals(replacedValue, name, StringComparison.InvariantCultureIgnoreCase) &&
                    !string.Equals(titles.Running, titles.Saved, StringComparison.InvariantCultureIgnoreCase))
                {
                    TitlesWithNumbers.Remove(replacedValue.ToLower());
                }
            }
            else
            {
                titles = new WindowTitles();
                WindowTitles.Add(id, titles);
            }

            SetNewValue(titles, name, setSaved);

            // Keys are lower-cased so lookups ignore case; a name already present keeps its
            // existing ParsedTitle.
            if (!TitlesWithNumbers.ContainsKey(name.ToLower()))
                TitlesWithNumbers.Add(name.ToLower(), new ParsedTitle(name));
        }

        private string GetUniqueNameNoLock(UiKey id, string name, UniqueNameBias bias)
        {
            var existingTitle = GetExistingTitle(id, bias);
            return GetUniqueNameNoLock(id, name, existingTitle);
        }

        /// <summary>
        /// True when the name matches either of this window's titles, ignoring case; an unknown
        /// window matches nothing.
        /// </summary>
        protected override bool IsNameTheSameAsExisting(UiKey id, string name)
        {
            WindowTitles titles;
            if (WindowTitles.TryGetValue(id, out titles))
            {
                if (string.Equals(titles.Running, name, StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(titles.Saved, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new ParsedTitle for the slot chosen by bias, or null when the window is
        /// unknown or that slot is empty.
        /// </summary>
        private ParsedTitle GetExistingTitle(UiKey id, UniqueNameBias bias)
        {
            ParsedTitle existingTitle = null;
            WindowTitles titles;
            if (WindowTitles.TryGetValue(id, out titles))
            {
                switch (bias)
                {
                    case UniqueNameBias.Running:
                        existingTitle = titles.Running != null ? new ParsedTitle(titles.Running) : null;
                        break;
                    case UniqueNameBias.Saved:
                        existingTitle = titles.Saved != null ? new ParsedTitle(titles.Saved) : null;
                        break;
                }
            }
            return existingTitle;
        }

        /// <summary>
        /// True selects the Saved slot, false the Running slot; the setter below uses the same
        /// convention.
        /// </summary>
        private string GetReplacingValue(WindowTitles w, bool setSaved)
        {
            return setSaved ? w.Saved : w.Running;
        }

        private void SetNewValue(WindowTitles w, string title, bool setSaved)
        {
            if (setSaved)
                w.Saved = title;
            else
                w.Running = title;
        }
    }
}
