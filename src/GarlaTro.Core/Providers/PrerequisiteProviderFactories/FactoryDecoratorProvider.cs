using System;
using System.Diagnostics.CodeAnalysis;
using BrariVan.Common;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
  /// <summary>
  /// The <see cref="FactoryDecoratorProvider"/> class is a <see cref="IFactoryDecoratorProvider"/> implementation that provides
  /// <see cref="IValueDecorator{T}"/> instances for decorating <see cref="IFactory{T}"/> instances.
  /// </summary>
  [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Reviewed.")]
  internal sealed class FactoryDecoratorProvider : IFactoryDecoratorProvider
  {
    /// <summary>
    /// Represents the instance of the <see cref="FactoryDecoratorProvider"/> class. This field is read-only.
    /// </summary>
    /// <remarks>
    /// This <see cref="FactoryDecoratorProvider"/> is created before the static constructor is called.
    /// </remarks>
    [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Reviewed.")]
    private static readonly FactoryDecoratorProvider Instance = new FactoryDecoratorProvider();

    /// <summary>
    /// Initializes a new instance of the <see cref="FactoryDecoratorProvider"/> class.
    /// </summary>
    private FactoryDecoratorProvider()
    {
    }

    /// <summary>
    /// Gets the default <see cref="FactoryDecoratorProvider"/>.
    /// </summary>
    public static FactoryDecoratorProvider Default
    {
      get
      {
        return Instance;
      }
    }

    /// <summary>
    /// Returns a value that indicates whether a <see cref="IValueDecorator{T}"/> has been created for the <see cref="IFactory{T}"/> type and decoration with the <see cref="IFactoryStrategy"/>.
    /// </summary>
    public bool TryCreateFactoryDecoratorProvider<T>(IFactoryStrategy strategy, out IValueDecorator<T> decorator)
    {
      // The strategy is checked here because the created providers store it without a check of
      // their own.
      Guard.ArgumentIsNotNull(strategy, "strategy");

      var factoryType = typeof(T);

      // Only constructed generic types can match a factory interface; any other T yields no
      // decorator and a false result.
      if (!factoryType.IsGenericType)
      {
        decorator = null;
        return false;
      }

      // The open definition must be one of the IFactory interfaces themselves; a class that only
      // implements one does not match.
      var factoryDefinition = GetFactoryProviderType(factoryType.GetGenericTypeDefinition());

      if (factoryDefinition == null)
      {
        decorator = null;
        return false;
      }

      // The arguments are taken in order, so IFactory<TParam, T> maps its TParam and T onto
      // Provider<TParam, T> one to one.
      var genericArguments = factoryType.GetGenericArguments();

      // See MSDN documentation for MakeGenericType.
      //
      // If this instance represents the type definition of a generic type, types of T need not be specified, and the return value will be that type definition. 
      //
      // Therefore, find the type definition for the factory by type, get the types of the generic arguments for that definition, merge with the type definition and generate a
      // new full generic type with substituted arguments.

      var genericProviderType = factoryDefinition.MakeGenericType(genericArguments);

      // The following call may throw an exception, and is left bubbling up the stack.
      decorator = (IValueDecorator<T>)Activator.CreateInstance(genericProviderType, strategy);
      // Activator matches the single strategy constructor; the cast holds because each Provider
      // implements IValueDecorator of the same closed factory type.
      return true;
    }

    /// <summary>
    /// Gets the <see cref="Provider{T}"/> type for a closed <see cref="IFactory{T}"/> instance.
    /// </summary>
    private static Type GetFactoryProviderType(Type typeDefinition)
    {
      // Each IFactory arity from one to five type arguments maps to the Provider of the same
      // arity; any other definition gives null.
      if (typeDefinition == typeof(IFactory<>))
      {
        return typeof(Provider<>);
      }

      if (typeDefinition == typeof(IFactory<,>))
      {
        return typeof(Provider<,>);
      }

      if (typeDefinition == typeof(IFactory<,,>))
      {
        return typeof(Provider<,,>);
      }

      if (typeDefinition == typeof(IFactory<,,,>))
      {
        return typeof(Provider<,,,>);
      }

      if (typeDefinition == typeof(IFactory<,,,,>))
      {
        return typeof(Provider<,,,,>);
      }

      return null;
    }

    /// <summary>
    /// Provides a <see cref="IValueDecorator{T,T}"/> strong typed implementation for decorating adapting a <see cref="IFactoryStrategy"/> to a <see cref="IFactory{T}"/>.
    /// </summary>
    private sealed class Provider<T> : IValueDecorator<IFactory<T>>
    {
      /// <summary>
      /// Repsents the <see cref="IFactoryStrategy"/> that is used to decorate the underlying <see cref="IFactory{T}"/> instance.
      /// </summary>
      private readonly IFactoryStrategy _strategy;

      /// <summary>
      /// Initializes a new instance of the <see cref="Provider{T}"/> class.
      /// </summary>
      public Provider(IFactoryStrategy strategy)
      {
        _strategy = strategy;
      }

      /// <inheritdoc/>
      public IFactory<T> Decorate(IFactory<T> value)
      {
        // Capture is called per decoration, so a strategy that snapshots scope binds it when the
        // factory is decorated, not when Create runs.
        return new FactoryDecorator<T>(value, _strategy.Capture());
      }
    }

    /// <summary>
    /// Provides a <see cref="IValueDecorator{T,T}"/> strong typed implementation for decorating adapting a <see cref="IFactoryStrategy"/> to a <see cref="IFactory{T}"/>.
    /// </summary>
    private sealed class Provider<TParam, T> : IValueDecorator<IFactory<TParam, T>>
    {
      /// <summary>
      /// Repsents the <see cref="IFactoryStrategy"/> that is used to decorate the underlying <see cref="IFactory{T}"/> instance.
      /// </summary>
      private readonly IFactoryStrategy _strategy;

      /// <summary>
      /// Initializes a new instance of the <see cref="Provider{T,T}"/> class.
      /// </summary>
      public Provider(IFactoryStrategy strategy)
      {
        _strategy = strategy;
      }

      /// <inheritdoc/>
      public IFactory<TParam, T> Decorate(IFactory<TParam, T> value)
      {
        // Capture is taken when the factory is decorated, so every later Create uses that captured
        // strategy.
        return new FactoryDecorator<TParam, T>(value, _strategy.Capture());
      }
    }

    /// <summary>
    /// Provides a <see cref="IValueDecorator{T,T}"/> strong typed implementation for decorating adapting a <see cref="IFactoryStrategy"/> to a <see cref="IFactory{T}"/>.
    /// </summary>
    private sealed class Provider<TParam1, TParam2, T> : IValueDecorator<IFactory<TParam1, TParam2, T>>
    {
      /// <summary>
      /// Repsents the <see cref="IFactoryStrategy"/> that is used to decorate the underlying <see cref="IFactory{T}"/> instance.
      /// </summary>
      private readonly IFactoryStrategy _strategy;

      /// <summary>
      /// Initializes a new instance of the <see cref="Provider{T}"/> class.
      /// </summary>
      public Provider(IFactoryStrategy strategy)
      {
        _strategy = strategy;
      }

      /// <inheritdoc/>
      public IFactory<TParam1, TParam2, T> Decorate(IFactory<TParam1, TParam2, T> value)
      {
        // Capture is taken when the factory is decorated, so every later Create uses that captured
        // strategy.
        return new FactoryDecorator<TParam1, TParam2, T>(value, _strategy.Capture());
      }
    }

    /// <summary>
    /// Provides a <see cref="IValueDecorator{T,T}"/> strong typed implementation for decorating adapting a <see cref="IFactoryStrategy"/> to a <see cref="IFactory{T}"/>.
    /// </summary>
    private sealed class Provider<TParam1, TParam2, TParam3, T> : IValueDecorator<IFactory<TParam1, TParam2, TParam3, T>>
    {
      /// <summary>
      /// Repsents the <see cref="IFactoryStrategy"/> that is used to decorate the underlying <see cref="IFactory{T}"/> instance.
      /// </summary>
      private readonly IFactoryStrategy _strategy;

      /// <summary>
      /// Initializes a new instance of the <see cref="Provider{T}"/> class.
      /// </summary>
      public Provider(IFactoryStrategy strategy)
      {
        _strategy = strategy;
      }

      /// <inheritdoc/>
      public IFactory<TParam1, TParam2, TParam3, T> Decorate(IFactory<TParam1, TParam2, TParam3, T> value)
      {
        // Capture is taken when the factory is decorated, so every later Create uses that captured
        // strategy.
        return new FactoryDecorator<TParam1, TParam2, TParam3, T>(value, _strategy.Capture());
      }
    }

    /// <summary>
    /// Provides a <see cref="IValueDecorator{T,T}"/> strong typed implementation for decorating adapting a <see cref="IFactoryStrategy"/> to a <see cref="IFactory{T}"/>.
    /// </summary>
    private sealed class Provider<TParam1, TParam2, TParam3, TParam4, T> : IValueDecorator<IFactory<TParam1, TParam2, TParam3, TParam4, T>>
    {
      /// <summary>
      /// Repsents the <see cref="IFactoryStrategy"/> that is used to decorate the underlying <see cref="IFactory{T}"/> instance.
      /// </summary>
      private readonly IFactoryStrategy _strategy;

      /// <summary>
      /// Initializes a new instance of the <see cref="Provider{T}"/> class.
      /// </summary>
      public Provider(IFactoryStrategy strategy)
      {
        _strategy = strategy;
      }

      /// <inheritdoc/>
      public IFactory<TParam1, TParam2, TParam3, TParam4, T> Decorate(IFactory<TParam1, TParam2, TParam3, TParam4, T> value)
      {
        // Capture is taken when the factory is decorated, so every later Create uses that captured
        // strategy.
        return new FactoryDecorator<TParam1, TParam2, TParam3, TParam4, T>(value, _strategy.Capture());
      }
    }
  }
}
