using System;
using BrariVan.Controls.GridBox;
using Xunit;

namespace BrariVan.Tests.Controls
{
    public class GridBoxFilterMatcherTests
    {
        private sealed class Trade
        {
            public Trade(string currency, decimal amount)
            {
                Currency = currency;
                Amount = amount;
            }

            public string Currency { get; }
            public decimal Amount { get; }
        }

        // A column filter as the grid box holds it: it says whether a row passes.
        private sealed class ColumnFilter : IFilter
        {
            private readonly Func<Trade, bool> _match;

            public ColumnFilter(Func<Trade, bool> match)
            {
                _match = match;
            }

            public bool Match(object row) => _match((Trade)row);
        }

        [Fact]
        public void A_row_is_shown_only_when_it_passes_every_column_filter()
        {
            var filters = new GridBoxFilters(new[]
            {
                new GridBoxFilterDescription("Currency", new ColumnFilter(t => t.Currency == "EUR")),
                new GridBoxFilterDescription("Amount", new ColumnFilter(t => t.Amount > 100m)),
            });
            var matcher = new FilterMatcher<Trade>(filters);

            Assert.True(matcher.Match(new Trade("EUR", 500m)));
            Assert.False(matcher.Match(new Trade("EUR", 50m)));
            Assert.False(matcher.Match(new Trade("USD", 500m)));
        }

        [Fact]
        public void With_no_column_filter_every_row_is_shown()
        {
            Assert.True(new FilterMatcher<Trade>(GridBoxFilters.Empty).Match(new Trade("USD", 0m)));
        }
    }
}
