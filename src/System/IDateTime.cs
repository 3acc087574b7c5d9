/*
 * A value that can be converted to UtcTime through ToUtc.
 */
namespace System
{
    public interface IDateTime
    {
        UtcTime ToUtc();
    }
}
