namespace BrariVan.Toolbar.Foundation.UI.Common.Converters
{
    /// <summary>
    /// Simple mode to qualify the comparison which we want.
    /// </summary>
    public enum ComparisonMode
    {
        /// <summary>
        /// Values are implicit from order, so reordering changes each member's number.
        /// </summary>
        Equal,
        GreaterThan,
        LessThan,
        GreaterThanOrEqual,
        LessThanOrEqual
    }
}
