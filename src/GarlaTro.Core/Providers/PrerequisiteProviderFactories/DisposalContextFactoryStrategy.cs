using System;
using BrariVan.Common;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
  /// <summary>
  /// The <see cref="DisposalContextFactoryStrategy"/> class is a <see cref="IFactoryStrategy"/> implementation that returns a decorated <see cref="IFactory"/> that the <see cref="IDisposable"/> outputs of
  /// are subscribed to the <see cref="IInstanceContextScope.GetContext{T}"/> for an <see cref="IDisposalContext"/> registered with the specified <see cref="InstanceContextKey"/>.
  /// </summary>
  internal sealed class DisposalContextFactoryStrategy : IFactoryStrategy
  {
    /// <summary>
    /// Represents the <see cref="InstanceContextKey"/> used capture the <see cref="IDisposalContext"/> used to manage the lifetimes of the output instances.
    /// </summary>
    private readonly InstanceContextKey _contextKey;

    /// <summary>
    /// Represents the <see cref="IInstanceContextFactory"/> used to capture the <see cref="IDisposalContext"/>.
    /// </summary>
    private readonly IInstanceContextFactory _contextFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="DisposalContextFactoryStrategy"/> class.
    /// </summary>
    public DisposalContextFactoryStrategy(InstanceContextKey contextKey, IInstanceContextFactory contextFactory)
    {
      // The key is a value and is not checked; only the factory can be null.
      Guard.ArgumentIsNotNull(contextFactory, "contextFactory");
      _contextKey = contextKey;
      _contextFactory = contextFactory;
    }

    /// <inheritdoc/>
    public IFactoryStrategy Capture()
    {
      // The strategy holds no per-call state, so the same instance serves as its own captured
      // form.
      return this;
    }

    /// <inheritdoc/>
    public T Create<TFactory, T>(TFactory factory) where TFactory : IFactory<T>
    {
      var instance = factory.Create();

      // Casting through object lets an unconstrained T be tested for IDisposable, including boxed
      // value types.
      var disposable = instance as object as IDisposable;

      if (disposable == null)
      {
        return instance;
      }

      IDisposalContext outerDisposalContext;
      // The scope is captured at creation time, not at construction, so each instance joins the
      // disposal context current when it is made; with no context under the key the instance is
      // returned unregistered.
      if (_contextFactory.CaptureScope().TryGetContext(_contextKey, out outerDisposalContext))
      {
        outerDisposalContext.Subscribe(disposable);
      }

      return instance;
    }
  }
}
