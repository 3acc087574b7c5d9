using System.Diagnostics.CodeAnalysis;
using BrariVan.Common;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
  /// <summary>
  /// The <see cref="FactoryDecorator{T}"/> class is an <see cref="IFactory{T}"/> implementation that decorates an underlying <see cref="IFactory{T}"/> with an
  /// <see cref="IFactoryStrategy"/> providing custom creation strategies.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  internal sealed class FactoryDecorator<T> : IFactory<T>
  {
    /// <summary>
    /// Represents the inner <see cref="IFactory{T}"/> to decorate with the outer <see cref="IFactoryStrategy"/> when created. This field is read-only.
    /// </summary>
    private readonly IFactory<T> _inner;

    /// <summary>
    /// Represents the <see cref="IFactoryStrategy"/> used to decorate the invocation of the underlying <see cref="_inner"/> instance during <see cref="Create"/>.
    /// </summary>
    private readonly IFactoryStrategy _strategy;

    /// <summary>
    /// Initializes a new instance of the <see cref="FactoryDecorator{T}"/> class.
    /// </summary>
    /// <param name="inner">The inner <see cref="IFactory{T}"/> to decorate with the outer <see cref="IFactoryStrategy"/> when created.</param>
    /// <param name="strategy">The <see cref="IFactoryStrategy"/> to use to create the decorated instance.</param>
    public FactoryDecorator(IFactory<T> inner, IFactoryStrategy strategy)
    {
      // Both arguments are required because Create forwards to each without further checks.
      Guard.ArgumentIsNotNull(inner, "inner");
      Guard.ArgumentIsNotNull(strategy, "strategy");
      _inner = inner;
      _strategy = strategy;
    }

    /// <inheritdoc/>
    public T Create()
    {
      // The inner factory is passed as TFactory, so the strategy decides when and in which scope
      // Create runs.
      return _strategy.Create<IFactory<T>, T>(_inner);
    }
  }

  /// <summary>
  /// The <see cref="FactoryDecorator{T,T}"/> class is an <see cref="IFactory{T,T}"/> implementation that decorates an underlying <see cref="IFactory{T,T}"/> with an
  /// <see cref="IFactoryStrategy"/> providing custom creation strategies.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  internal sealed class FactoryDecorator<TParam, T> : IFactory<TParam, T>
  {
    /// <summary>
    /// Represents the inner <see cref="IFactory{T}"/> to decorate with the outer <see cref="IFactoryStrategy"/> when created. This field is read-only.
    /// </summary>
    private readonly IFactory<TParam, T> _inner;

    /// <summary>
    /// Represents the <see cref="IFactoryStrategy"/> used to decorate the invocation of the underlying <see cref="_inner"/> instance during <see cref="Create"/>.
    /// </summary>
    private readonly IFactoryStrategy _strategy;

    /// <summary>
    /// Initializes a new instance of the <see cref="FactoryDecorator{T,T}"/> class.
    /// </summary>
    /// <param name="inner">The inner <see cref="IFactory{T}"/> to decorate with the outer <see cref="IFactoryStrategy"/> when created.</param>
    /// <param name="strategy">The <see cref="IFactoryStrategy"/> to use to create the decorated instance.</param>
    public FactoryDecorator(IFactory<TParam, T> inner, IFactoryStrategy strategy)
    {
      // Both arguments are required because Create forwards to each without further checks.
      Guard.ArgumentIsNotNull(inner, "inner");
      Guard.ArgumentIsNotNull(strategy, "strategy");
      _inner = inner;
      _strategy = strategy;
    }

    /// <inheritdoc/>
    public T Create(TParam param)
    {
      // The argument is bound into a parameterless invocation so the strategy only ever needs the
      // single IFactory<T> shape.
      var decorator = new FactoryInvocation(_inner, param);

      // FactoryInvocation is passed as a generic type argument, so the struct reaches the strategy
      // without boxing.
      return _strategy.Create<FactoryInvocation, T>(decorator);
    }

    /// <summary>
    /// Represents an <see cref="IFactory{T}"/> implementation to provide indirect instance creation through a <see cref="IFactory{T,T}"/> to a <see cref="IFactoryStrategy"/>.
    /// </summary>
    private struct FactoryInvocation : IFactory<T>
    {
      /// <summary>
      /// Repsents the <see cref="IFactory{T,T}"/> to create new object instances when the <see cref="Create"/> is called.
      /// </summary>
      private readonly IFactory<TParam, T> _factory;

      /// <summary>
      /// Represents the parameter to pass to the <see cref="_factory"/> when the <see cref="Create"/> is called.
      /// </summary>
      private readonly TParam _param;

      /// <summary>
      /// Initializes a new instance of the <see cref="FactoryInvocation"/> struct. 
      /// </summary>
      public FactoryInvocation(IFactory<TParam, T> factory, TParam param)
      {
        _param = param;
        _factory = factory;
      }

      /// <inheritdoc/>
      public T Create()
      {
        // The invocation runs only when the strategy calls it, inside whatever scope the strategy
        // has set up.
        return _factory.Create(_param);
      }
    }
  }

  /// <summary>
  /// The <see cref="FactoryDecorator{T,TParam2,T}"/> class is an <see cref="IFactory{T,T,T}"/> implementation that decorates an underlying <see cref="IFactory{T,T,T}"/> with an
  /// <see cref="IFactoryStrategy"/> providing custom creation strategies.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  internal sealed class FactoryDecorator<TParam1, TParam2, T> : IFactory<TParam1, TParam2, T>
  {
    /// <summary>
    /// Represents the inner <see cref="IFactory{T}"/> to decorate with the outer <see cref="IFactoryStrategy"/> when created. This field is read-only.
    /// </summary>
    private readonly IFactory<TParam1, TParam2, T> _inner;

    /// <summary>
    /// Represents the <see cref="IFactoryStrategy"/> used to decorate the invocation of the underlying <see cref="_inner"/> instance during <see cref="Create"/>.
    /// </summary>
    private readonly IFactoryStrategy _strategy;

    /// <summary>
    /// Initializes a new instance of the <see cref="FactoryDecorator{T,TParam2,T}"/> class.
    /// </summary>
    /// <param name="inner">The inner <see cref="IFactory{T}"/> to decorate with the outer <see cref="IFactoryStrategy"/> when created.</param>
    /// <param name="strategy">The <see cref="IFactoryStrategy"/> to use to create the decorated instance.</param>
    public FactoryDecorator(IFactory<TParam1, TParam2, T> inner, IFactoryStrategy strategy)
    {
      // Both arguments are required because Create forwards to each without further checks.
      Guard.ArgumentIsNotNull(inner, "inner");
      Guard.ArgumentIsNotNull(strategy, "strategy");
      _inner = inner;
      _strategy = strategy;
    }

    /// <inheritdoc/>
    public T Create(TParam1 param1, TParam2 param2)
    {
      // Both arguments are bound into a parameterless invocation, so one strategy method serves
      // every factory arity.
      var decorator = new FactoryInvocation(_inner, param1, param2);

      // Passing the struct as a generic type argument avoids boxing it.
      return _strategy.Create<FactoryInvocation, T>(decorator);
    }

    /// <summary>
    /// Represents an <see cref="IFactory{T}"/> implementation to provide indirect instance creation through a <see cref="IFactory{T,T}"/> to a <see cref="IFactoryStrategy"/>.
    /// </summary>
    private struct FactoryInvocation : IFactory<T>
    {
      /// <summary>
      /// Repsents the <see cref="IFactory{T,T}"/> to create new object instances when the <see cref="Create"/> is called.
      /// </summary>
      private readonly IFactory<TParam1, TParam2, T> _factory;

      /// <summary>
      /// Represents the first parameter to pass to the <see cref="_factory"/> when the <see cref="Create"/> is called.
      /// </summary>
      private readonly TParam1 _param1;

      /// <summary>
      /// Represents the second parameter to pass to the <see cref="_factory"/> when the <see cref="Create"/> is called.
      /// </summary>
      private readonly TParam2 _param2;

      /// <summary>
      /// Initializes a new instance of the <see cref="FactoryInvocation"/> struct. 
      /// </summary>
      public FactoryInvocation(IFactory<TParam1, TParam2, T> factory, TParam1 param1, TParam2 param2)
      {
        _factory = factory;
        _param1 = param1;
        _param2 = param2;
      }

      /// <inheritdoc/>
      public T Create()
      {
        // The invocation runs only when the strategy calls it, inside whatever scope the strategy
        // has set up.
        return _factory.Create(_param1, _param2);
      }
    }
  }

  /// <summary>
  /// The <see cref="FactoryDecorator{T,TParam2,TParam3,T}"/> class is an <see cref="IFactory{T,T,T,T}"/> implementation that decorates an underlying <see cref="IFactory{T,T,T,T}"/> with an
  /// <see cref="IFactoryStrategy"/> providing custom creation strategies.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  internal sealed class FactoryDecorator<TParam1, TParam2, TParam3, T> : IFactory<TParam1, TParam2, TParam3, T>
  {
    /// <summary>
    /// Represents the inner <see cref="IFactory{T}"/> to decorate with the outer <see cref="IFactoryStrategy"/> when created. This field is read-only.
    /// </summary>
    private readonly IFactory<TParam1, TParam2, TParam3, T> _inner;

    /// <summary>
    /// Represents the <see cref="IFactoryStrategy"/> used to decorate the invocation of the underlying <see cref="_inner"/> instance during <see cref="Create"/>.
    /// </summary>
    private readonly IFactoryStrategy _strategy;

    /// <summary>
    /// Initializes a new instance of the <see cref="FactoryDecorator{T,TParam2,TParam3,T}"/> class.
    /// </summary>
    /// <param name="inner">The inner <see cref="IFactory{T}"/> to decorate with the outer <see cref="IFactoryStrategy"/> when created.</param>
    /// <param name="strategy">The <see cref="IFactoryStrategy"/> to use to create the decorated instance.</param>
    public FactoryDecorator(IFactory<TParam1, TParam2, TParam3, T> inner, IFactoryStrategy strategy)
    {
      // Both arguments are required because Create forwards to each without further checks.
      Guard.ArgumentIsNotNull(inner, "inner");
      Guard.ArgumentIsNotNull(strategy, "strategy");
      _inner = inner;
      _strategy = strategy;
    }

    /// <inheritdoc/>
    public T Create(TParam1 param1, TParam2 param2, TParam3 param3)
    {
      // All three arguments are bound into a parameterless invocation, so one strategy method
      // serves every arity.
      var decorator = new FactoryInvocation(_inner, param1, param2, param3);

      // Passing the struct as a generic type argument avoids boxing it.
      return _strategy.Create<FactoryInvocation, T>(decorator);
    }

    /// <summary>
    /// Represents an <see cref="IFactory{T}"/> implementation to provide indirect instance creation through a <see cref="IFactory{T,T,T}"/> to a <see cref="IFactoryStrategy"/>.
    /// </summary>
    private struct FactoryInvocation : IFactory<T>
    {
      /// <summary>
      /// Repsents the <see cref="IFactory{T,T}"/> to create new object instances when the <see cref="Create"/> is called.
      /// </summary>
      private readonly IFactory<TParam1, TParam2, TParam3, T> _factory;

      /// <summary>
      /// Represents the first parameter to pass to the <see cref="_factory"/> when the <see cref="Create"/> is called.
      /// </summary>
      private readonly TParam1 _param1;

      /// <summary>
      /// Represents the second parameter to pass to the <see cref="_factory"/> when the <see cref="Create"/> is called.
      /// </summary>
      private readonly TParam2 _param2;

      /// <summary>
      /// Represents the third parameter to pass to the <see cref="_factory"/> when the <see cref="Create"/> is called.
      /// </summary>
      private readonly TParam3 _param3;

      /// <summary>
      /// Initializes a new instance of the <see cref="FactoryInvocation"/> struct. 
      /// </summary>
      public FactoryInvocation(IFactory<TParam1, TParam2, TParam3, T> factory, TParam1 param1, TParam2 param2, TParam3 param3)
      {
        _factory = factory;
        _param1 = param1;
        _param2 = param2;
        _param3 = param3;
      }

      /// <inheritdoc/>
      public T Create()
      {
        // The invocation runs only when the strategy calls it, inside whatever scope the strategy
        // has set up.
        return _factory.Create(_param1, _param2, _param3);
      }
    }
  }

  /// <summary>
  /// The <see cref="FactoryDecorator{T,TParam2,TParam3,TParam4,T}"/> class is an <see cref="IFactory{T,T,T,T,T}"/> implementation that decorates an underlying <see cref="IFactory{T,T,T,T,T}"/> with an
  /// <see cref="IFactoryStrategy"/> providing custom creation strategies.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed.")]
  internal sealed class FactoryDecorator<TParam1, TParam2, TParam3, TParam4, T> : IFactory<TParam1, TParam2, TParam3, TParam4, T>
  {
    /// <summary>
    /// Represents the inner <see cref="IFactory{T}"/> to decorate with the outer <see cref="IFactoryStrategy"/> when created. This field is read-only.
    /// </summary>
    private readonly IFactory<TParam1, TParam2, TParam3, TParam4, T> _inner;

    /// <summary>
    /// Represents the <see cref="IFactoryStrategy"/> used to decorate the invocation of the underlying <see cref="_inner"/> instance during <see cref="Create"/>.
    /// </summary>
    private readonly IFactoryStrategy _strategy;

    /// <summary>
    /// Initializes a new instance of the <see cref="FactoryDecorator{T,TParam2,TParam3,TParam4,T}"/> class.
    /// </summary>
    /// <param name="inner">The inner <see cref="IFactory{T}"/> to decorate with the outer <see cref="IFactoryStrategy"/> when created.</param>
    /// <param name="strategy">The <see cref="IFactoryStrategy"/> to use to create the decorated instance.</param>
    public FactoryDecorator(IFactory<TParam1, TParam2, TParam3, TParam4, T> inner, IFactoryStrategy strategy)
    {
      // Both arguments are required because Create forwards to each without further checks.
      Guard.ArgumentIsNotNull(inner, "inner");
      Guard.ArgumentIsNotNull(strategy, "strategy");
      _inner = inner;
      _strategy = strategy;
    }

    /// <inheritdoc/>
    public T Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4)
    {
      // All four arguments are bound into a parameterless invocation, so one strategy method
      // serves every arity.
      var decorator = new FactoryInvocation(_inner, param1, param2, param3, param4);

      // Passing the struct as a generic type argument avoids boxing it.
      return _strategy.Create<FactoryInvocation, T>(decorator);
    }

    /// <summary>
    /// Represents an <see cref="IFactory{T}"/> implementation to provide indirect instance creation through a <see cref="IFactory{T,T}"/> to a <see cref="IFactoryStrategy"/>.
    /// </summary>
    private struct FactoryInvocation : IFactory<T>
    {
      /// <summary>
      /// Repsents the <see cref="IFactory{T,T}"/> to create new object instances when the <see cref="Create"/> is called.
      /// </summary>
      private readonly IFactory<TParam1, TParam2, TParam3, TParam4, T> _factory;

      /// <summary>
      /// Represents the first parameter to pass to the <see cref="_factory"/> when the <see cref="Create"/> is called.
      /// </summary>
      private readonly TParam1 _param1;

      /// <summary>
      /// Represents the second parameter to pass to the <see cref="_factory"/> when the <see cref="Create"/> is called.
      /// </summary>
      private readonly TParam2 _param2;

      /// <summary>
      /// Represents the third parameter to pass to the <see cref="_factory"/> when the <see cref="Create"/> is called.
      /// </summary>
      private readonly TParam3 _param3;

      /// <summary>
      /// Represents the fourth parameter to pass to the <see cref="_factory"/> when the <see cref="Create"/> is called.
      /// </summary>
      private readonly TParam4 _param4;

      /// <summary>
      /// Initializes a new instance of the <see cref="FactoryInvocation"/> struct. 
      /// </summary>
      public FactoryInvocation(IFactory<TParam1, TParam2, TParam3, TParam4, T> factory, TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4)
      {
        _factory = factory;
        _param1 = param1;
        _param2 = param2;
        _param3 = param3;
        _param4 = param4;
      }

      /// <inheritdoc/>
      public T Create()
      {
        // The invocation runs only when the strategy calls it, inside whatever scope the strategy
        // has set up.
        return _factory.Create(_param1, _param2, _param3, _param4);
      }
    }
  }
}
