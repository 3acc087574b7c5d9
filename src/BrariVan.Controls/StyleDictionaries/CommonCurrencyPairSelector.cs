/*
 * Keys for currency pair selector styles and their list items, each scoped to
 * CommonCurrencyPairSelector, so a theme entry matches only with that type and the exact id.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.StyleDictionaries {
    public static class CommonCurrencyPairSelector {
        public static readonly ResourceKey CCYListItemStyleKey = new ComponentResourceKey (
            typeof (CommonCurrencyPairSelector),
            "CCYListItemStyle");

        public static readonly ResourceKey SeparatorItemStyleKey = new ComponentResourceKey (
            typeof (CommonCurrencyPairSelector),
            "SeparatorItemStyle");

        /// <summary>
        /// Its id differs from CCYListItemStyle only by the Selector suffix, so the two keys reach
        /// separate entries.
        /// </summary>
        public static readonly ResourceKey CCYListItemStyleSelectorKey = new ComponentResourceKey (
            typeof (CommonCurrencyPairSelector),
            "CCYListItemStyleSelector");

        public static readonly ResourceKey FlatCurrencyPairSelectorStyleKey = new ComponentResourceKey (
            typeof (CommonCurrencyPairSelector),
            "FlatCurrencyPairSelectorStyle");

        public static readonly ResourceKey DefaultCurrencyPairSelectorStyleKey = new ComponentResourceKey (
            typeof (CommonCurrencyPairSelector),
            "DefaultCurrencyPairSelectorStyle");
    }
}
