/*
 * Declares a try-pattern source of value decorators for factories, together with the strategy used
 * to call a factory.
 */
using BrariVan.Common;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
    internal interface IFactoryDecoratorProvider
    {
        /// <summary>
        /// The decorator is returned through the out parameter; the boolean reports whether one was
        /// created.
        /// </summary>
        bool TryCreateFactoryDecoratorProvider<T>(IFactoryStrategy strategy, out IValueDecorator<T> decorator);
    }

    internal interface IFactoryStrategy {

        /// <summary>
        /// Capture returns another strategy, and Create builds T through any IFactory of T.
        /// </summary>
        IFactoryStrategy Capture();
        T Create<TFactory, T>(TFactory factory)
            where TFactory : IFactory<T>;
    }

}
