/*
 * A provider decorator that can also take other decorators in through Apply.
 */
namespace GarlaTro.Core.Providers
{
    internal interface IPrerequisiteProviderAggregator : IPrerequisiteProviderDecorator
    {
        void Apply(IPrerequisiteProviderDecorator provider);
    }
}
