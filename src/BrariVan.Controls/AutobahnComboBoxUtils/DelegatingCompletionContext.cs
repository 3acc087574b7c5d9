/*
 * Adapts two delegates to ICompletionContext, passing the text through unchanged. The constructor
 * checks both delegates with ArgumentIsNotNull, and each Get method returns whatever its delegate
 * produces.
 */
using System;
using System.Collections.Generic;
using BrariVan.Common;
using BrariVan.Controls.AutobahnComboBoxUtils.Utils;

namespace BrariVan.Controls.AutobahnComboBoxUtils
{
    public class DelegatingCompletionContext : ICompletionContext
    {
        #region Fields

        /// <summary>
        /// Backs GetMatchingCandidates, which AutobahnTextBox uses for hints and input filtering
        /// and DefaultCommitValueStrategy uses for commit decisions.
        /// </summary>
        private readonly Func<string, IEnumerable<object>> _matchingCandidates;
        private readonly Func<string, IEnumerable<object>> _candidates;

        #endregion Fields

        #region Constructors

        public DelegatingCompletionContext(Func<string, IEnumerable<object>> matchingCandidates, Func<string, IEnumerable<object>> candidates)
        {
            matchingCandidates.ArgumentIsNotNull(nameof(matchingCandidates));
            candidates.ArgumentIsNotNull(nameof(candidates));

            _matchingCandidates = matchingCandidates;
            _candidates = candidates;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// A null result is passed straight through. DefaultCommitValueStrategy treats null as a
        /// reason to keep the current value.
        /// </summary>
        public IEnumerable<object> GetMatchingCandidates(string text)
        {
            return _matchingCandidates(text);
        }

        public IEnumerable<object> GetCandidates(string text)
        {
            return _candidates(text);
        }

        #endregion Methods
    }
}
