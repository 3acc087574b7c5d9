/*
 * Decides whether one data item passes a filter; because the parameter is contravariant, a matcher
 * for a base type also serves derived types.
 */
namespace BrariVan.Controls.GridBox
{
    public interface IFilterMatcher<in T>
    {
        bool Match(T data);
    }
}
