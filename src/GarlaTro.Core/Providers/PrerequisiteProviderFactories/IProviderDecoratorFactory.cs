namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
    /// <summary>
    /// Wraps a prerequisite provider in one more decorator, as the provider's metadata asks, or
    /// hands it back as it is.
    /// </summary>
    internal interface IProviderDecoratorFactory
    {
        IPrerequisiteProviderDecorator Create(IPrerequisiteProviderContext context, IPrerequisiteProviderDecorator provider);
    }
}
