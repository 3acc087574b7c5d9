/*
 * Lets a nested builder return its typed container and end the nested chain.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public interface INestedBuilder<TContainer> : INestedBuilder
    {
        TContainer Up();
    }
}
