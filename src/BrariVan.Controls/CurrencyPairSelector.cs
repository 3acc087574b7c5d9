/*
 * Declares a GroupComboBox subtype that adds no members or behavior of its own.
 */
namespace BrariVan.Controls
{
    public class CurrencyPairSelector : GroupComboBox
    {
    }
}
