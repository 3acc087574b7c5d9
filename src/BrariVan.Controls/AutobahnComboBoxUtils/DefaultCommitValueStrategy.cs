/*
 * Decides which value a combo box commits when editing ends. It uses the commit reason, the typed
 * filter, the current selection, the completion context and the highlighted popup item, and falls
 * back to the current selection whenever nothing better is found.
 */
using System.Linq;
using BrariVan.Controls.AutobahnComboBoxUtils.Utils;
using System;

namespace BrariVan.Controls.AutobahnComboBoxUtils
{
    public class DefaultCommitValueStrategy
        : ICommitValueStrategy
    {
        public virtual object GetValueToApply(CommitReason reason, string filter, object currentlySelectedValue,
                                              ICompletionContext completionContext,
                                              ComboBoxPopupItem proposalSelectedItem, Func<object, string> extractText,
                                              Func<object, bool> candidatesFilter = null)
        {

            if (reason == CommitReason.EscapePressed)
            {
                return currentlySelectedValue;
            }

            // Only an exactly empty filter clears the value. A null filter falls through to the
            // later checks.
            if (filter == string.Empty)
            {
                return null;
            }

            // On Enter a highlighted popup item takes priority over any candidate search.
            if (proposalSelectedItem != null && reason == CommitReason.EnterPressed)
            {
                return proposalSelectedItem.OriginalValue;
            }
            else
            {
                if (completionContext != null)
                {
                    var candidates = completionContext.GetMatchingCandidates(filter);
                    if (candidates == null)
                    {
                        return currentlySelectedValue;
                    }

                    if (candidatesFilter != null)
                    {
                        candidates = candidates.Where(candidatesFilter);
                    }

                    // The current selection is kept while it is still among the filtered
                    // candidates.
                    if (candidates.Contains(currentlySelectedValue))
                    {
                        return currentlySelectedValue;
                    }

                    // Reasons other than Enter need a case-insensitive full text match, while
                    // Enter takes the first candidate. With filter "ber" and candidates "Berlin"
                    // and "Bern", Enter gives "Berlin" and other reasons keep the current value. A
                    // filter of "bern" on another reason gives "Bern".
                    var requiresFullMatch = reason != CommitReason.EnterPressed;

                    var selectionCandidates =
                        candidates.Where(
                            o => requiresFullMatch == false || String.Compare(extractText(o), filter, true) == 0).ToArray();

                    return selectionCandidates.Any() ? selectionCandidates[0] : currentlySelectedValue;
                }
                else
                {
                    return currentlySelectedValue;
                }
            }
        }
    }
}
