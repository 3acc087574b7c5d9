using System;
using System.Diagnostics.CodeAnalysis;
using BrariVan.Common;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
  /// <summary>
  /// The <see cref="DisposalContextProviderDecorator{T}"/> class is a <see cref="IValueDecorator{T,T}"/> implementation that adds
  /// <see cref="IDisposable"/> instances to a registered <see cref="IDisposalContext"/> before returning the instance.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "Reviewed.")]
  internal sealed class DisposalContextProviderDecorator<T> : IValueDecorator<T>
  {
    /// <summary>
    /// Repesents the <see cref="IInstanceContextFactory"/> containing the <see cref="IDisposalContext"/> to use to register the instance.
    /// </summary>
    private readonly IInstanceContextFactory _contextFactory;

    /// <summary>
    /// Represents the <see cref="InstanceContextKey"/> used to access a registered <see cref="IDisposalContext"/>.
    /// </summary>
    private readonly InstanceContextKey _contextKey;

    /// <summary>
    /// Initializes a new instance of the <see cref="DisposalContextProviderDecorator{T}"/> class.
    /// </summary>
    public DisposalContextProviderDecorator(InstanceContextKey contextKey, IInstanceContextFactory contextFactory)
    {
      Guard.ArgumentIsNotNull(contextFactory, "contextFactory");
      _contextFactory = contextFactory;
      _contextKey = contextKey;
    }

    /// <summary>
    /// Decorates the value.
    /// </summary>
    public T Decorate(T value)
    {
      IDisposalContext context;
      // Casting through object lets an unconstrained T be tested for IDisposable.
      var disposable = value as object as IDisposable;

      if (disposable == null)
      {
        return value;
      }

      // The scope is read on each call, so the value is subscribed to whichever disposal context
      // is current then; if none is registered under the key the value is returned without
      // registration.
      if (_contextFactory.CaptureScope().TryGetContext(_contextKey, out context))
      {
        context.Subscribe(disposable);
      }

      return value;
    }
  }
}
