/*
 * Combines every filter in a GridBoxFilters collection into one predicate that accepts an item
 * only when each filter's Match accepts it.
 */
using System.Linq;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
    public class FilterMatcher<T> : IFilterMatcher<T>
    {
        private readonly GridBoxFilters _filters;
        public FilterMatcher(GridBoxFilters filters)
        {
            Guard.ArgumentIsNotNull(filters, "filters");
            _filters = filters;
        }

        public bool Match(T data)
        {
            // With no filters, All returns true, so every item matches.
            return _filters.All(f => f.Filter.Match(data));
        }
    }
}
