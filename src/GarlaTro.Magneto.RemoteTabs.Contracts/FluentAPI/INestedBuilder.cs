/*
 * Untyped way for a nested builder to reach its enclosing builder.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public interface INestedBuilder
    {
        INestedBuilder Parent();
    }
}
