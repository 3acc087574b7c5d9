/*
 * Ways to show a date, a time, both, or both across two lines.
 */
namespace BrariVan.Common.Times
{
    public enum DateFormatting
    {
        Date,
        Time,
        DateTime,
        DateTimeInTwoLines
    }
}
